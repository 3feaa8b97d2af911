/*
 * Parses an IPE expression string into a flat list of elements, then folds that list into a tree
 * and renders the tree in CTC syntax. DoParse calls the subclass's ParseNextElement along the
 * string and checks each new element with CanFollow against the one before it. GetLevelOneElements
 * then walks the flat list and folds bracketed runs (GetBracketStatement) and function calls
 * (GetFunctionStatement) into single elements. Those helpers call GetLevelOneElements again for
 * every argument, so nesting is resolved recursively. Function elements receive their arguments
 * through SetPrecedingArguments and SetFollowingArguments, and ConvertToCTC later fills each
 * function's CTC template with its converted children. Errors are passed back as
 * SyntaxConverterErrorMessage values, and every step stops at the first code other than NoError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio.Configuration.HelperClasses
{
    public abstract class SyntaxConverterBase
    {
        #region functions to override

        /// <summary>
        /// Argument kinds a function element can declare through GetArgumentTypes; the
        /// variable-count helpers below fill every slot with Any.
        /// </summary>
        public enum FunctionArgumentType
        {
            Any = 0,
            Signal = 1,
            Trigger = 2,
            Method = 3,
            RingbufferMethod = 4,
            ProjectParameterKey = 5,
            Station = 6,
            DaqListStation = 7,
            DaqList = 8,
            Partition = 9,
            Dataset = 10,
            BusAlias = 11,
            NumericValue = 12,
        }

        /// <summary>
        /// Quote style for a wrapped operand; GetWrappedName treats Unspecified the same as
        /// Apostrophe.
        /// </summary>
        public enum FunctionArgumentWrapping
        {
            Apostrophe,
            Quotation,
            Unspecified,
        }

        /// <summary>
        /// One token or tree node of an expression, holding its text in both syntaxes. The base
        /// answers false or empty to every check, so a plain instance acts as an inert token, and
        /// subclasses override the checks and argument signatures to become operands, brackets or
        /// functions.
        /// </summary>
        public class ElementBase
        {
            /// <summary>
            /// Text in IPE syntax, returned by Text.
            /// </summary>
            protected string _ipe;
            /// <summary>
            /// Text in CTC syntax; for an element with children it is a format template whose {0},
            /// {1}… placeholders ConvertToCTC fills in child order.
            /// </summary>
            protected string _ctc;

            /// <summary>
            /// Always the preceding arguments followed by the following arguments, rebuilt by both
            /// setters; a non-empty list makes ConvertToCTC format _ctc instead of returning it as
            /// is.
            /// </summary>
            protected List<ElementBase> _childElements;
            protected List<ElementBase> _precedingArguments;
            protected List<ElementBase> _followingArguments;

            /// <summary>
            /// Raw stored value; it is read only through VariableArgumentCount, which clamps it.
            /// </summary>
            private int _variableArgumentCount;

            /// <summary>
            /// Read only by GetWrappedName, for dataset function elements, to look up nodes by
            /// name; the string constructor sets it to null.
            /// </summary>
            public IMalNode MalSystem { get; set; }

            public ElementBase()
            {
                _childElements = new List<ElementBase>();
                _precedingArguments = new List<ElementBase>();
                _followingArguments = new List<ElementBase>();
            }

            /// <summary>
            /// A null or empty ipeString falls back to the CTC text, so new ElementBase("x") has
            /// "x" in both syntaxes.
            /// </summary>
            public ElementBase(string ctcString, string ipeString = null)
                : this()
            {
                MalSystem = null;
                _ctc = ctcString;
                _ipe = String.IsNullOrEmpty(ipeString) ? _ctc : ipeString;
            }

            #region checks

            public virtual bool IsOperand()
            {
                return false;
            }

            public virtual bool IsWrappedOperand()
            {
                return false;
            }

            public virtual bool IsFunction()
            {
                return false;
            }

            public virtual bool IsFunctionWithVariableArgumentCount()
            {
                return false;
            }

            public virtual bool IsFunctionWithPrecedingAndFollowingArgument()
            {
                return false;
            }

            public virtual bool IsBracketOpen()
            {
                return false;
            }

            public virtual bool IsBracketClose()
            {
                return false;
            }

            public virtual bool IsArgumentSeparator()
            {
                return false;
            }

            public virtual bool IsMathOperator()
            {
                return false;
            }

            /// <summary>
            /// DoParse passes the previously parsed element, or null for the first element of an
            /// expression; the base accepts any predecessor.
            /// </summary>
            public virtual bool CanFollow(ElementBase previousElement)
            {
                return true;
            }

            public virtual FunctionArgumentType[] GetArgumentTypes()
            {
                return new FunctionArgumentType[] { };
            }

            public virtual FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new FunctionArgumentWrapping[] { };
            }

            /// <summary>
            /// Defaults to the number of declared argument types, so an element that declares two
            /// types expects two following arguments.
            /// </summary>
            public virtual int GetExpectedFollowingArgumentCount()
            {
                return GetArgumentTypes().Length;
            }

            /// <summary>
            /// GetFunctionStatementWithFollowingArguments refuses any element where this is above
            /// zero, and GetFunctionStatementWithPrecedingAndFollowingArguments accepts only
            /// elements where this and the following count are both exactly 1.
            /// </summary>
            public virtual int GetExpectedPrecedingArgumentCount()
            {
                return 0;
            }

            #endregion

            /// <summary>
            /// Clamps the stored count into [min, max]: with min 1 and max 3, storing 5 reads 3 and
            /// storing 0 reads 1; with the base bounds of 0 and 0 it always reads 0.
            /// </summary>
            public int VariableArgumentCount
            {
                get
                {
                    var argMin = GetVariableArgumentCountMin();
                    var argMax = GetVariableArgumentCountMax();

                    if (_variableArgumentCount < argMin)
                        return argMin;

                    if (_variableArgumentCount > argMax)
                        return argMax;

                    return _variableArgumentCount;
                }
                set
                {
                    _variableArgumentCount = value;
                }
            }

            public virtual int GetVariableArgumentCountMin()
            {
                return 0;
            }

            public virtual int GetVariableArgumentCountMax()
            {
                return 0;
            }

            /// <summary>
            /// Builds one Any per clamped argument, so a subclass can return this from
            /// GetArgumentTypes and get a following-argument count that matches
            /// VariableArgumentCount.
            /// </summary>
            protected FunctionArgumentType[] GetVariableArgumentTypes()
            {
                var result = new List<FunctionArgumentType>();
                for (var i = 0; i < VariableArgumentCount; i++)
                {
                    result.Add(FunctionArgumentType.Any);
                }

                return result.ToArray();
            }

            /// <summary>
            /// Parallel to the types above: one Apostrophe per clamped argument, so every child
            /// index in ConvertToCTC has a wrapping entry.
            /// </summary>
            protected FunctionArgumentWrapping[] GetVariableArgumentWrapping()
            {
                var result = new List<FunctionArgumentWrapping>();
                for (var i = 0; i < VariableArgumentCount; i++)
                {
                    result.Add(FunctionArgumentWrapping.Apostrophe);
                }

                return result.ToArray();
            }

            public int GetChildElementCount()
            {
                return _childElements.Count;
            }

            /// <summary>
            /// Out-of-range indexes give null instead of throwing.
            /// </summary>
            public ElementBase GetChildElement(int index)
            {
                if (0 <= index && _childElements.Count > index)
                {
                    return _childElements[index];
                }

                return null;
            }

            /// <summary>
            /// Replaces the preceding list and rebuilds the children as preceding then following,
            /// so the layout does not depend on which setter runs first: preceding [a] and
            /// following [b] give children [a, b], filling {0} with a and {1} with b.
            /// </summary>
            public void SetPrecedingArguments(List<ElementBase> args)
            {
                _precedingArguments = args;
                _childElements = new List<ElementBase>();

                if (_precedingArguments.Count > 0)
                {
                    _childElements.AddRange(_precedingArguments);
                }

                if (_followingArguments.Count > 0)
                {
                    _childElements.AddRange(_followingArguments);
                }
            }

            /// <summary>
            /// Same rebuild as SetPrecedingArguments, with the following list replaced instead.
            /// </summary>
            public void SetFollowingArguments(List<ElementBase> args)
            {
                _followingArguments = args;
                _childElements = new List<ElementBase>();

                if (_precedingArguments.Count > 0)
                {
                    _childElements.AddRange(_precedingArguments);
                }

                if (_followingArguments.Count > 0)
                {
                    _childElements.AddRange(_followingArguments);
                }
            }

            public virtual string Text
            {
                get
                {
                    return _ipe;
                }
            }

            public virtual string GetWrappedOperandName()
            {
                return Text;
            }

            /// <summary>
            /// Produces the quoted operand name for a CTC argument. For dataset function elements
            /// with a MalSystem, the first node whose Name equals the operand name has its
            /// parameter placeholders replaced through DatasetProjectSettings. Apostrophes are then
            /// escaped with a backslash before any wrapping, also for Quotation: a'b with
            /// Apostrophe gives 'a\'b'.
            /// </summary>
            public string GetWrappedName(ElementBase operand, FunctionArgumentWrapping wrapping)
            {
                var operandName = operand.GetWrappedOperandName();

                if (this is ScriptExpressionSyntaxConverter.FunctionDataset && MalSystem != null)
                {
                    var node = LoggerObject.GetAllChildNodesFlat(MalSystem, false).Find(x => x.Name == operandName);

                    if (node != null)
                    {
                        operandName = DatasetProjectSettings.ReplaceParameterPlaceholders(node, operandName);
                    }
                }

                operandName = operandName.Replace("'", "\\'");

                switch (wrapping)
                {
                    case FunctionArgumentWrapping.Apostrophe:
                    case FunctionArgumentWrapping.Unspecified:
                        return string.Format("{0}{1}{0}", "'", operandName);
                    case FunctionArgumentWrapping.Quotation:
                        return string.Format("{0}{1}{0}", "\"", operandName);
                    // Reached only by values outside the three named members; the name is returned
                    // unquoted.
                    default:
                        return operandName;
                }
            }

            /// <summary>
            /// A null or empty argument leaves that side's text unchanged, so one syntax can be
            /// updated alone.
            /// </summary>
            public virtual void SetElementText(string ctcString = null, string ipeString = null)
            {
                if (!String.IsNullOrEmpty(ctcString))
                {
                    _ctc = ctcString;
                }

                if (!String.IsNullOrEmpty(ipeString))
                {
                    _ipe = ipeString;
                }
            }

            /// <summary>
            /// A leaf returns its CTC text directly. Otherwise each child is converted recursively,
            /// and a wrapped operand is replaced by its quoted name, using the wrapping entry at
            /// the same index; GetArgumentWrapping must therefore return at least as many entries
            /// as there are children.
            /// </summary>
            public virtual string ConvertToCTC()
            {
                if (_childElements.Count == 0)
                    return _ctc;

                var args = new List<string>();
                for (var i = 0; i < _childElements.Count; i++)
                {
                    var arg = _childElements[i];
                    var ctcString = arg.ConvertToCTC();

                    if (arg.IsWrappedOperand())
                    {
                        ctcString = GetWrappedName(arg, GetArgumentWrapping()[i]);
                    }

                    args.Add(ctcString);
                }

                string result;
                // Joins the first VariableArgumentCount converted arguments with commas into a
                // single value for {0}: a count of 3 and arguments x, y, z give "x,y,z", so a
                // template like f({0}) yields f(x,y,z).
                if (IsFunctionWithVariableArgumentCount())
                {
                    var formatedArgs = args[0];

                    for (var i = 1; i < VariableArgumentCount; i++)
                    {
                        formatedArgs = string.Format("{0},{1}", formatedArgs, args[i]);
                    }

                    result = string.Format(_ctc, formatedArgs);
                }
                else
                {
                    // Fixed-count case: child i fills placeholder {i} of the template.
                    result = string.Format(_ctc, args.ToArray());
                }

                return result;
            }
        }

        #endregion

        #region constructed functions

        /// <summary>
        /// Double-quotes a name for IPE text; unlike GetWrappedName, nothing inside is escaped.
        /// </summary>
        public static string WrapVariableIPE(string name)
        {
            return string.Format("{0}{1}{0}", "\"", name);
        }

        /// <summary>
        /// Single-quotes a name for CTC text, also without escaping.
        /// </summary>
        public static string WrapVariableCTC(string name)
        {
            return string.Format("{0}{1}{0}", "'", name);
        }

        /// <summary>
        /// The protected setters let only this class and its subclasses record the outcome and the
        /// two expression forms.
        /// </summary>
        public SyntaxConverterErrorMessage Error { get; protected set; }

        public string ExpressionIPE { get; protected set; }

        public string ExpressionCTC { get; protected set; }

        /// <summary>
        /// If index is out of range or not on an opening bracket, this returns NoError with a null
        /// statement so the caller can try another rule. Otherwise it scans forward, tracking
        /// depth. When depth returns to zero, it drops the closing bracket, resolves the inner
        /// elements recursively, wraps them in a bracketed group and moves index to the closing
        /// bracket. Example: ( a ( b ) ) c from 0 gives a group of a and group(b), with index 5. If
        /// depth never reaches zero, the statement stays null and index is unchanged.
        /// </summary>
        protected SyntaxConverterErrorMessage GetBracketStatement(IReadOnlyList<ElementBase> elements, ref int index, out ElementBase bracketStatement)
        {
            bracketStatement = null;

            if (index < 0 || index >= elements.Count)
                return new SyntaxConverterErrorMessage();

            if (!elements[index].IsBracketOpen())
                return new SyntaxConverterErrorMessage();

            var bracketCounter = 1;

            var args = new List<ElementBase>();

            // The scan starts after the outer opening bracket, so only nested brackets are
            // collected into args.
            for (var i = index + 1; i < elements.Count; i++)
            {
                var element = elements[i];
                args.Add(element);

                if (element.IsBracketClose())
                {
                    bracketCounter -= 1;
                }

                if (element.IsBracketOpen())
                {
                    bracketCounter += 1;
                }

                if (bracketCounter == 0)
                    {
                        args.Remove(element);

                        List<ElementBase> levelOneList;
                        var error = GetLevelOneElements(args, out levelOneList);
                        if (error.ErrorCode != SyntaxConverterErrorCode.NoError)
                            return error;

                        args = levelOneList;
                        bracketStatement = CreateElementGroup(args, true);
                        index = i;
                        break;
                    }

            }

            return new SyntaxConverterErrorMessage();
        }

        /// <summary>
        /// Handles functions taking exactly one argument on each side, and returns null with
        /// NoError for anything else. The preceding argument is the nearest operand or grouped
        /// element already in levelOneElements, searched from the end; it is removed from that
        /// caller-owned list so the function takes its place. The following argument is tried, in
        /// order, as a bracket group, a function with following arguments, then a plain operand.
        /// </summary>
        protected SyntaxConverterErrorMessage GetFunctionStatementWithPrecedingAndFollowingArguments(List<ElementBase> elements, ref int index, List<ElementBase> levelOneElements, out ElementBase functionStatement)
        {
            functionStatement = null;

            if (index < 0 || index >= elements.Count)
                return new SyntaxConverterErrorMessage();

            if (!elements[index].IsFunction())
                return new SyntaxConverterErrorMessage();

            var numPrecedingArguments = elements[index].GetExpectedPrecedingArgumentCount();
            var numFollowingArguments = elements[index].GetExpectedFollowingArgumentCount();

            if (numFollowingArguments != 1 || numPrecedingArguments != 1)
                return new SyntaxConverterErrorMessage();

            functionStatement = elements[index];

            var precedingArguments = new List<ElementBase>();

            // iterate backward in levelOne elements list to get preceding args
            for (var i = levelOneElements.Count - 1; i >= 0; i--)
            {
                if (precedingArguments.Count == numPrecedingArguments)
                    break;

                var element = levelOneElements[i];

                // Elements that are neither operands nor groups, such as operators, are skipped
                // but stay in levelOneElements.
                if (element.IsOperand() || element.GetChildElementCount() > 0)
                {
                    precedingArguments.Add(element);
                    levelOneElements.Remove(element);
                }
            }

            if (precedingArguments.Count != numPrecedingArguments)
                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, functionStatement.Text);

            // iterate over following elements to find the following args
            var followingArguments = new List<ElementBase>();

            var foundIndex = index + 1;
            ElementBase foundFunction;
            // Gives a null function unless the element right after the function opens a bracket.
            var error = GetBracketStatement(elements, ref foundIndex, out foundFunction);
            if (error.ErrorCode != SyntaxConverterErrorCode.NoError)
                return error;

            if (foundFunction != null)
            {
                index = foundIndex;
                followingArguments.Add(foundFunction);
            }
            else
            {
                foundIndex = index + 1;
                error = GetFunctionStatementWithFollowingArguments(elements, ref foundIndex, out foundFunction);
                if (error.ErrorCode != SyntaxConverterErrorCode.NoError)
                    return error;

                if (foundFunction != null)
                {
                    index = foundIndex;
                    followingArguments.Add(foundFunction);
                }
                else
                {
                    // With no group or function next, the next element must be a plain operand;
                    // anything else is InvalidOperand (operand text, function text), and the end
                    // of the list is MissingFunctionArguments.
                    if (index + 1 < elements.Count)
                    {
                        if (elements[index + 1].IsOperand())
                        {
                            followingArguments.Add(elements[index + 1]);
                            index = index + 1;
                        }
                        else
                        {
                            return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InvalidOperand, elements[index + 1].Text, functionStatement.Text);
                        }
                    }
                    else
                    {
                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.MissingFunctionArguments, functionStatement.Text);
                    }
                }
            }

            if (followingArguments.Count != numFollowingArguments)
                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, functionStatement.Text);

            // Calling both setters leaves the children as [preceding, following], matching {0} and
            // {1} in the CTC template.
            functionStatement.SetPrecedingArguments(precedingArguments);
            functionStatement.SetFollowingArguments(followingArguments);

            // The subclass's validation decides the final result, once the argument structure has
            // been accepted.
            return ValidateFunctionStatement(functionStatement);
        }

        /// <summary>
        /// Collects the arguments of a prefix function from the elements after it, and returns null
        /// with NoError if the function declares preceding arguments. At depth 1 each separator
        /// ends an argument; when depth drops to 0 the last argument ends and index moves there.
        /// Trace for f ( a , b + c ) from 0: at the comma, [( a] loses its bracket and becomes
        /// argument a; at the closing bracket (i 7), [b + c] becomes the second argument and index
        /// is 7. A bare operand after f reaches depth 0 at once and becomes the single argument.
        /// </summary>
        protected SyntaxConverterErrorMessage GetFunctionStatementWithFollowingArguments(List<ElementBase> elements, ref int index, out ElementBase functionStatement)
        {
            functionStatement = null;

            if (index < 0 || index >= elements.Count)
                return new SyntaxConverterErrorMessage();

            if (!elements[index].IsFunction())
                return new SyntaxConverterErrorMessage();

            var numPrecedingArguments = elements[index].GetExpectedPrecedingArgumentCount();
            var numFollowingArguments = elements[index].GetExpectedFollowingArgumentCount();

            if (numPrecedingArguments > 0)
                return new SyntaxConverterErrorMessage();

            functionStatement = elements[index];

            var bracketCounter = 0;
            var argumentsFound = 0;

            // Get all level-one arguments
            var followingArguments = new List<ElementBase>();
            var currArgument = new List<ElementBase>();

            // iterate forwards over elements until number of args get collected or end of expression is reached
            for (var i = index + 1; i < elements.Count; i++)
            {
                var element = elements[i];
                currArgument.Add(element);

                if (element.IsBracketClose())
                {
                    bracketCounter -= 1;
                }

                if (element.IsBracketOpen())
                {
                    bracketCounter += 1;
                }

                if (bracketCounter == 1)
                {
                    if (element.IsArgumentSeparator())
                    {
                        // remove argument separator; is not needed anymore
                        currArgument.Remove(element);

                        // remove the first open bracket
                        if (argumentsFound == 0 && currArgument.Count > 0 && currArgument[0].IsBracketOpen())
                        {
                            currArgument.RemoveAt(0);
                        }

                        // must resolve brackets and functions with following parameters inside current argument; functions with preceding arguments must be kept as-is
                        List<ElementBase> levelOneList;
                        var error = GetLevelOneElements(currArgument, out levelOneList);
                        if (error.ErrorCode != SyntaxConverterErrorCode.NoError)
                            return error;

                        currArgument = levelOneList;
                        
                        // then create an object that represents this level-one argument
                        if (currArgument.Count > 0)
                        {
                            var argument = CreateElementGroup(currArgument);  // unwrapped element-group
                            followingArguments.Add(argument);
                        }

                        argumentsFound++;
                        currArgument = new List<ElementBase>();
                    }
                }
                else if (bracketCounter == 0)
                {
                    // remove closing bracket; is not needed anymore
                    currArgument.Remove(element);

                    // remove the first open bracket
                    if (argumentsFound == 0 && currArgument.Count > 0 && currArgument[0].IsBracketOpen())
                    {
                        currArgument.RemoveAt(0);
                    }

                    // must resolve brackets and functions with following parameters inside current argument; functions with preceding parameters must be kept as-is
                    List<ElementBase> levelOneList;
                    var error = GetLevelOneElements(currArgument, out levelOneList);
                    if (error.ErrorCode != SyntaxConverterErrorCode.NoError)
                        return error;

                    // then create an object that represents this level-one argument
                    currArgument = levelOneList;

                    if (currArgument.Count > 0)
                    {
                        var argument = CreateElementGroup(currArgument);  // unwrapped element-group
                        followingArguments.Add(argument);
                    }
                    else if (numFollowingArguments > 0)
                    {
                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.MissingFunctionArguments, functionStatement.Text);
                    }

                    // Reached only when depth returns to zero; if the scan runs off the end, no
                    // arguments are attached and the count check below decides.
                    functionStatement.SetFollowingArguments(followingArguments);
                    index = i;
                    break;
                }
            }

            if (followingArguments.Count != numFollowingArguments)
                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, functionStatement.Text);

            return ValidateFunctionStatement(functionStatement);
        }

        /// <summary>
        /// Dispatcher: tries the prefix form first, then the form with a preceding argument; a
        /// non-function gives null with NoError.
        /// </summary>
        protected SyntaxConverterErrorMessage GetFunctionStatement(List<ElementBase> elements, ref int index, List<ElementBase> levelOneElements, out ElementBase functionStatement)
        {
            functionStatement = null;

            if (index < 0 || index >= elements.Count)
                return new SyntaxConverterErrorMessage();

            if (elements[index].IsFunction())
            {
                // find and process functions with following args first
                var error = GetFunctionStatementWithFollowingArguments(elements, ref index, out functionStatement);
                if (error.ErrorCode != SyntaxConverterErrorCode.NoError)
                    return error;

                // Null here only when the function declares preceding arguments, since the prefix
                // path otherwise always sets functionStatement.
                if (functionStatement == null)
                {
                    // find and process functions with preceding and following args now
                    error = GetFunctionStatementWithPrecedingAndFollowingArguments(elements, ref index, levelOneElements, out functionStatement);
                    if (error.ErrorCode != SyntaxConverterErrorCode.NoError)
                        return error;
                }
            }

            return new SyntaxConverterErrorMessage();
        }

        /// <summary>
        /// Builds one level of the tree. At each position it tries a bracket group, then a
        /// function, else copies the element as is; the helpers move i to the last element they
        /// consumed so the loop's i++ continues after it. If + expects one argument on each side, a
        /// + f ( b ) becomes a single + element with children [a, f(b)], because + takes a back out
        /// of levelOneElements.
        /// </summary>
        protected SyntaxConverterErrorMessage GetLevelOneElements(List<ElementBase> elements, out List<ElementBase> levelOneElements)
        {
            levelOneElements = new List<ElementBase>();

            for (var i = 0; i < elements.Count; i++)
            {
                ElementBase firstLevelElement;
                var error = GetBracketStatement(elements, ref i, out firstLevelElement);
                if (error.ErrorCode != SyntaxConverterErrorCode.NoError)
                    return error;

                // check if start of a level-one element is a function with preceding and/or following arguments
                if (firstLevelElement == null)
                {
                    error = GetFunctionStatement(elements, ref i, levelOneElements, out firstLevelElement);
                    if (error.ErrorCode != SyntaxConverterErrorCode.NoError)
                        return error;

                    if (firstLevelElement == null)
                    {
                        firstLevelElement = elements[i];
                    }
                }

                levelOneElements.Add(firstLevelElement);
            }
            
            return new SyntaxConverterErrorMessage();
        }

        /// <summary>
        /// ParseNextElement must advance currPosition, since the loop ends only when the position
        /// reaches the string length; it also gets the list so far by reference. A null element
        /// adds nothing.
        /// </summary>
        protected SyntaxConverterErrorMessage DoParse(string expressionIpe, out List<ElementBase> parsedElements)
        {
            parsedElements = new List<ElementBase>();

            var currPosition = 0;
            var exprLength = expressionIpe.Length;

            while (currPosition < exprLength)
            {
                ElementBase elementIpe;
                var error = ParseNextElement(expressionIpe, ref currPosition, out elementIpe, ref parsedElements);
                if (error.ErrorCode != SyntaxConverterErrorCode.NoError)
                    return error;
                
                if (elementIpe != null)
                {
                    if (parsedElements.Count > 0)
                    {
                        // Error arguments are the new element's text, then the previous element's
                        // text.
                        if (!elementIpe.CanFollow(parsedElements.Last()))
                        {
                            return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.CannotFollow, elementIpe.Text, parsedElements.Last().Text);
                        }
                    }
                    else
                    {
                        // The first element is checked against null, letting subclasses reject
                        // invalid expression starts.
                        if (!elementIpe.CanFollow(null))
                        {
                            return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InvalidStartingElementInExpression, elementIpe.Text);
                        }
                    }

                    parsedElements.Add(elementIpe);
                }
            }

            return new SyntaxConverterErrorMessage();
        }

        #endregion

        #region functions to be overridden

        // child classes must override this
        protected abstract SyntaxConverterErrorMessage ValidateFunctionStatement(ElementBase functionStatement);

        // child classes must override this
        protected abstract SyntaxConverterErrorMessage ParseNextElement(string expressionIpe, ref int currPosition, out ElementBase elementIpe, ref List<ElementBase> parsedElements);

        // child classes must override this
        protected abstract ElementBase CreateElementGroup(List<ElementBase> elements, bool wrapInBrackets = false);

        #endregion
    }
}

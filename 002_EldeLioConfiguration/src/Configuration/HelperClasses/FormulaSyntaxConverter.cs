/*
 * Turns a formula written in the input syntax into output-syntax text, validating it on the way.
 * The constructor stores the text and calls ConvertToCTC. That runs the inherited DoParse, which
 * calls ParseNextElement once per token. It then checks bracket balance, attaches one Calctable to
 * each table-lookup function and groups the elements through GetLevelOneElements. Finally it joins
 * each element's ConvertToCTC output into ExpressionCTC. ValidateFunctionStatement checks function
 * arguments against the optional signal list. Any failure ends up in Error, whether it is returned
 * or thrown as SyntaxConverterException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace EldeLio.Configuration.HelperClasses
{
    /// <summary>
    /// The nested element classes below set the rules for which element may follow which
    /// (CanFollow), how many arguments each function takes and of what kind, and the output text
    /// each one produces.
    /// </summary>
    public class FormulaSyntaxConverter : SyntaxConverterBase
    {
        /// <summary>
        /// When true, a parsed "MEAN" becomes FunctionMovingavg ("movingavg({0})") instead of
        /// FunctionSignalMean ("{0}.avg").
        /// </summary>
        private readonly bool _meanIsMovingavg;
        /// <summary>
        /// Holds the optional signal list passed to the constructor; ValidateFunctionStatement
        /// reads it whenever an argument must be a Signal.
        /// </summary>
        private readonly ValidationResources _validationResources;
        /// <summary>
        /// Joined into every table name by Calctable: prefix "pfx" and index 2 give
        /// 'pfx_calctable_2', single quotes included.
        /// </summary>
        public string CalctablePrefix { get; private set; }

        /// <summary>
        /// One entry per table-lookup function, in formula order. The list is created before
        /// conversion, so it is never null even when conversion fails. The tables' points are only
        /// filled while the output text is built.
        /// </summary>
        public List<Calctable> Calctables { get; private set; }

        #region constructor

        /// <summary>
        /// Conversion runs entirely inside the constructor, so the result is read afterwards from
        /// ExpressionCTC, Error and Calctables. If signals is null, checks on Signal-type arguments
        /// are skipped.
        /// </summary>
        public FormulaSyntaxConverter(string formulaString, List<Tuple<string, string, bool>> signals = null, bool meanIsMovingavg = false, string calctablePrefix = "")
        {
            _meanIsMovingavg = meanIsMovingavg;
            CalctablePrefix = calctablePrefix;
            Calctables = new List<Calctable>();
            
            // ConvertToCTC reads ExpressionIPE, so it must be set before the call below.
            ExpressionIPE = formulaString;
            _validationResources = new ValidationResources(signals);
            // FunctionLinBase.ConvertToCTC reports a non-numeric table argument by throwing
            // SyntaxConverterException; the catch turns that into the same Error value that
            // returned errors use.
            try
            {
                Error = ConvertToCTC();
            }
            catch (SyntaxConverterException exc)
            {
                Error = exc.ErrorMessage;
            }
        }
        #endregion

        #region private
        /// <summary>
        /// Each stage returns its error at once, so ExpressionCTC is assigned only when every stage
        /// succeeds. Tables are attached to the elements before grouping, because the grouped
        /// elements keep the same function objects, and their ConvertToCTC calls Calctable.Init.
        /// </summary>
        private SyntaxConverterErrorMessage ConvertToCTC()
        {
            List<ElementBase> ipeFormula;
            // DoParse comes from the base class and builds the flat element list by calling
            // ParseNextElement repeatedly.
            SyntaxConverterErrorMessage syntaxConverterErrorMessage = DoParse(ExpressionIPE, out ipeFormula);
            if (syntaxConverterErrorMessage.ErrorCode != SyntaxConverterErrorCode.NoError)
            {
                return syntaxConverterErrorMessage;
            }

            // Only the totals of opening and closing brackets are compared here; "(a))" fails at
            // this point with BracketLevelMismatch.
            var sumBracketOpen = ipeFormula.Count(x => x.IsBracketOpen());
            var sumBracketClose = ipeFormula.Count(x => x.IsBracketClose());
            if (sumBracketOpen != sumBracketClose)
            {
                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.BracketLevelMismatch);
            }

            // Every LIN, lin_tab, lin_ext and lin_int_ext element derives from FunctionLinBase.
            // The loop index becomes the table number, so with two such functions the tables are
            // numbered 0 and 1 from left to right.
            var functionElements = ipeFormula.OfType<FunctionLinBase>().ToList();
            Calctables = new List<Calctable>();
            for (int tableIndex = 0; tableIndex < functionElements.Count; tableIndex++)
            {
                // Flags per function: LIN interpolates without extrapolating, lin_tab does
                // neither, lin_ext only extrapolates, and lin_int_ext does both.
                bool interpolate = true;
                bool extrapolate = false;
                if (functionElements[tableIndex] is FunctionLinTab)
                {
                    interpolate = false;
                }
                else if (functionElements[tableIndex] is FunctionLinExt)
                {
                    interpolate = false;
                    extrapolate = true;
                }
                else if (functionElements[tableIndex] is FunctionLinIntExt)
                {
                    extrapolate = true;
                }

                // The element and the Calctables list share the same Calctable object, so points
                // filled in later through the element appear in the list too.
                var calTable = new Calctable(CalctablePrefix, tableIndex, interpolate, extrapolate);
                functionElements[tableIndex].Calctable = calTable;
                Calctables.Add(calTable);
            }

            List<ElementBase> ctcFormula;
            // GetLevelOneElements is inherited. It arranges the flat list into top-level elements
            // whose ConvertToCTC calls cover their own arguments.
            syntaxConverterErrorMessage = GetLevelOneElements(ipeFormula, out ctcFormula);
            if (syntaxConverterErrorMessage.ErrorCode != SyntaxConverterErrorCode.NoError)
            {
                return syntaxConverterErrorMessage;
            }

            // Joining the top-level outputs in order gives the whole formula. For example "2 + 3"
            // yields "2", " + ", "3", which makes "2 + 3".
            var result = string.Empty;
            foreach (var element in ctcFormula)
            {
                result += element.ConvertToCTC();
            }

            // This is the only place ExpressionCTC is set.
            ExpressionCTC = result;
            
            return new SyntaxConverterErrorMessage();
        }

        /// <summary>
        /// Called by the base class for each function statement. Argument types are checked only
        /// for positions below GetExpectedFollowingArgumentCount, and the first failing argument
        /// decides the error.
        /// </summary>
        protected override SyntaxConverterErrorMessage ValidateFunctionStatement(ElementBase functionStatementBase)
        {
            FormulaElement functionStatement = (FormulaElement)functionStatementBase;
            // For FunctionLinBase the type array is rebuilt from VariableArgumentCount on every
            // call, so it grows as the parser counts more table arguments.
            var types = functionStatement.GetArgumentTypes();
            int argumentCount = functionStatement.GetExpectedFollowingArgumentCount();
            for (int argumentIndex = 0; argumentIndex < argumentCount; argumentIndex++)
            {
                FunctionArgumentType argumentType = types[argumentIndex];
                FormulaElement currentArgument = functionStatement.GetChildElement(argumentIndex);
                // Arguments typed Any are never checked. A typed argument that reaches the
                // InvalidOperand return below has failed its check.
                if (argumentType != FunctionArgumentType.Any)
                {
                    if (currentArgument.IsWrappedOperand())
                    {
                        // A quoted name passes only where a Signal is expected; a quoted name in a
                        // NumericValue position falls through to InvalidOperand.
                        if (argumentType == FunctionArgumentType.Signal)
                        {
                            // With no signal list there is nothing to compare against, so any
                            // quoted name is accepted as a signal.
                            if (_validationResources.Signals == null)
                            {
                                continue;
                            }

                            // The first tuple string is searched first, by exact match. One hit
                            // passes only if its third value is true, otherwise InactiveSignal;
                            // two or more hits are AmbiguousOperandName.
                            List<Tuple<string, string, bool>> foundSignalTuples = _validationResources.Signals.FindAll(x => x.Item1 == currentArgument.Text);
                            if (foundSignalTuples.Count == 1)
                            {
                                if (foundSignalTuples[0].Item3)
                                {
                                    continue;
                                }

                                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveSignal, currentArgument.Text);
                            }

                            if (foundSignalTuples.Count > 1)
                            {
                                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                            }

                            if (foundSignalTuples.Count == 0)
                            {
                                // Only when the first string matches nothing is the second string
                                // searched, with the same rules. A name found in neither falls
                                // through to InvalidOperand.
                                foundSignalTuples = _validationResources.Signals.FindAll(x => x.Item2 == currentArgument.Text);
                                if (foundSignalTuples.Count == 1)
                                {
                                    if (foundSignalTuples[0].Item3)
                                    {
                                        continue;
                                    }

                                    return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveSignal, currentArgument.Text);
                                }

                                if (foundSignalTuples.Count > 1)
                                {
                                    return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                                }
                            }
                        }
                    }
                    else
                    {
                        // An unquoted argument passes only in a NumericValue position and only if
                        // it parses as an invariant-culture number; "2.5" passes, but an unquoted
                        // argument in a Signal position never does.
                        if (argumentType == FunctionArgumentType.NumericValue && double.TryParse(currentArgument.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out double result))
                        {
                            continue;
                        }
                    }

                    // The message carries both the offending argument text and the function's
                    // text.
                    return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InvalidOperand, currentArgument.Text, functionStatement.Text);
                }
            }

            return new SyntaxConverterErrorMessage();
        }
        

        /// <summary>
        /// Reads one token at currPosition and advances currPosition past it. The tests run in a
        /// fixed order: whitespace, #...# spans, numbers, operator and function keywords, then
        /// quoted names. The first that matches wins, so later tests only see text the earlier ones
        /// rejected. Whitespace and #...# spans are consumed but leave elementIpe null.
        /// </summary>
        protected override SyntaxConverterErrorMessage ParseNextElement(string expressionIpe, ref int currPosition, out ElementBase elementIpe, ref List<ElementBase> parsedElements)
        {
            // All regular expressions below are anchored with ^, so they only match at the current
            // position.
            string subIpeString = expressionIpe.Substring(currPosition);
            int subLength = 0;
            elementIpe = null;
            bool found = false;

            // 1st Whitespaces
            if (found == false)
            {
                Match match = Regex.Match(subIpeString, "^[\\s]+");
                if (match.Success)
                {
                    subLength = match.Length;
                    found = true;
                }
            }

            // 2nd: Find in IPE
            if (found == false)
            {
                // Text from one '#' to the next, with at least one character between them, is
                // skipped like whitespace and produces no element.
                Match match = Regex.Match(subIpeString, "^#(.+?)#");
                if (match.Success)
                {
                    subLength = match.Length;
                    found = true;
                }
            }

            // 3rd: Number
            if (found == false)
            {
                // A leading minus is part of the number here, so "-5" becomes a single operand
                // rather than an operator followed by 5. The exponent needs an explicit sign:
                // "2.5e-3" matches as a whole.
                Match match = Regex.Match(subIpeString, @"^-?[0-9]+(?:\.?[0-9]+)?(?:[eE][-+][0-9]+)?");
                if (match.Success && double.TryParse(match.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double dValue))
                {
                    subLength = match.Length;
                    elementIpe = new OperandDoubleValue(dValue);
                    found = true;
                }
            }

            // 4th: Find in FormulaExpressionOperatorTypes
            if (found == false)
            {
                // The first key that the remaining text starts with is taken, in the order the
                // entries are visited. StartsWith without a comparison argument is case-sensitive,
                // so "ACOS" and "acosh" are different keys.
                foreach (var kvp in FormulaExpressionOperatorTypes)
                {
                    if (subIpeString.StartsWith(kvp.Key))
                    {
                        subLength = kvp.Key.Length;
                        // Every mapped type needs a public parameterless constructor, which
                        // Activator.CreateInstance calls.
                        elementIpe =(FormulaElement)Activator.CreateInstance(kvp.Value);
                        found = true;

                        // When a separator arrives, the earlier elements are scanned backwards to
                        // count how many separators the enclosing call already has. That count
                        // decides between the two-argument and three-argument MF, and grows a
                        // table function's argument count.
                        if (elementIpe.IsArgumentSeparator() && parsedElements.Count > 2)
                        {
                            // Differentiate between MF(s1,1) and MF(s1,1,0)
                            var levelCount = 1;
                            // levelCount starts at 1 for the call that contains the new separator.
                            // Walking left, "(" lowers it and ")" raises it, so separators inside
                            // nested calls are counted under higher levels. In MF(IF(a;b;c);1),
                            // IF's separators land at level 2, not 1.
                            var dArgumentCountInLevel = new Dictionary<int, int> { { levelCount, 0 } };
                            for (int parsedElementIndex = parsedElements.Count - 1; parsedElementIndex >= 0; parsedElementIndex--)
                            {
                                if (parsedElements[parsedElementIndex].IsBracketOpen())
                                {
                                    levelCount--;
                                }

                                if (parsedElements[parsedElementIndex].IsBracketClose())
                                {
                                    levelCount++;
                                }

                                // Counts, per bracket level, the separators already passed during
                                // this backward walk.
                                if (parsedElements[parsedElementIndex].IsArgumentSeparator())
                                {
                                    if (dArgumentCountInLevel.ContainsKey(levelCount))
                                    {
                                        dArgumentCountInLevel[levelCount]++;
                                    }
                                    else
                                    {
                                        dArgumentCountInLevel.Add(levelCount, 1);
                                    }
                                }

                                // Level 0 means the walk has passed the opening bracket of the
                                // enclosing call, and the element just before it is that call's
                                // function.
                                if (levelCount == 0 && parsedElementIndex > 0)
                                {
                                    // Reaching an MF that is itself at level 0 ends the walk
                                    // without any change.
                                    if (parsedElements[parsedElementIndex] is FunctionMf2)
                                    {
                                        // Stick with MF(s1,1)
                                        break;
                                    }
                                    // For MF(s1;1;0), the second ';' arrives after one earlier
                                    // level-1 separator, so the MF before the bracket is replaced
                                    // by FunctionMf3. On the first ';' the count is 0 and MF stays
                                    // FunctionMf2.
                                    if (dArgumentCountInLevel.ContainsKey(1) && dArgumentCountInLevel[1] == 1 && parsedElements[parsedElementIndex - 1] is FunctionMf2)
                                    {
                                        // change into MF(s1,1,0)
                                        parsedElements[parsedElementIndex - 1] = new FunctionMf3();
                                        break;
                                    }
                                    // A table function sitting at level 0 stops the walk.
                                    if (parsedElements[parsedElementIndex].IsFunctionWithVariableArgumentCount())
                                    {
                                        break;
                                    }
                                        
                                    // For a table function before the bracket, currentCount is the
                                    // earlier level-1 separators plus one. The count is raised
                                    // only while that value is between 5 and 32, so the 5th
                                    // separator of LIN(x;...) is the first to increase it. The
                                    // limits come from GetVariableArgumentCountMin and
                                    // GetVariableArgumentCountMax.
                                    if (parsedElements[parsedElementIndex - 1].IsFunctionWithVariableArgumentCount() && dArgumentCountInLevel.ContainsKey(1))
                                    {
                                        var currentCount = dArgumentCountInLevel[1] + 1;
                                        var minCount = parsedElements[parsedElementIndex - 1].GetVariableArgumentCountMin();
                                        var maxCount = parsedElements[parsedElementIndex - 1].GetVariableArgumentCountMax();
                                        if (minCount <= currentCount && currentCount < maxCount)
                                        {
                                            parsedElements[parsedElementIndex - 1].VariableArgumentCount++;
                                            break;
                                        }
                                    }
                                }
                                
                            }
                        }

                        // The swap happens after the separator check; "MEAN" is not a separator,
                        // so the check above is not affected.
                        if (kvp.Key == "MEAN" && _meanIsMovingavg)
                        {
                            elementIpe = new FunctionMovingavg();
                        }

                        break;
                    }
                }
            }

            // 5th: Variables
            if (found == false)
            {
                // A name in double quotes, at least one character long and ending at the next
                // quote, becomes a quoted operand without the quotes. Bare words that match no
                // keyword reach no test that accepts them and become errors.
                Match match = Regex.Match(subIpeString, "^\"(.+?)\"");
                if (match.Success && match.Groups.Count == 2)
                {
                    subLength = match.Length;
                    string name = match.Groups[1].Value;
                    found = true;
                    elementIpe = new OperandWrapped(name);
                }
            }

            // When nothing matched, subLength is still 0, so the position stays on the bad text
            // and the snippet below is built around it.
            currPosition += subLength;

            if (found)
            {
                return new SyntaxConverterErrorMessage();
            }
            else
            {
                string imageOfError;

                var showErrorStart = true;
                var showErrorEnd = true;

                // The snippet is a 40-character window that starts 20 characters before the
                // failure. At position 50 in a 100-character formula it is characters 30 to 69,
                // with "..." on both sides. At position 5 it starts at 0 with no leading "...".
                var extractPos = (currPosition - 20);
                if (extractPos < 0)
                {
                    extractPos = 0;
                    showErrorStart = false;
                }

                // If fewer than 40 characters remain from extractPos, the window is cut to the end
                // and no trailing "..." is added. At position 45 in a 50-character formula the
                // window starts at 25 and is 25 long.
                var extractLength = 40;
                if (extractLength >= expressionIpe.Length - extractPos)
                {
                    extractLength = expressionIpe.Length - extractPos;
                    showErrorEnd = false;
                }
                imageOfError = expressionIpe.Substring(extractPos, extractLength);
                if (showErrorStart)
                {
                    imageOfError = "..." + imageOfError;
                }

                if (showErrorEnd)
                {
                    imageOfError += "...";
                }
                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.SyntaxErrorNear, imageOfError);
            }


        }

        /// <summary>
        /// Called by the base class when it groups elements. With wrapInBrackets the group adds its
        /// own bracket elements around the contents.
        /// </summary>
        protected override ElementBase CreateElementGroup(List<ElementBase> elements, bool wrapInBrackets = false)
        {
            if (wrapInBrackets)
            {
                return new BracketStatement(elements);
            }
            else
            {
                return new FormulaElementGroup(elements);
            }
        }
        #endregion
        #region static
        /// <summary>
        /// Keys that share a prefix are listed longest first, so the longer token wins when entries
        /// are visited in listed order: "==" before "=", "&lt;=" and "&lt;&lt;" before "&lt;",
        /// "INT_ADD" and "INT_UP" before "INT", "TESTMASKS" before "TESTMASK", "TIMEDIFF" and
        /// "TIMER" before "TIME". Several keys map to the same type, such as "%" and "MOD", or
        /// "&lt;&lt;" and "SHL". The lowercase "e" turns any text starting with "e" into Euler's
        /// number at that point.
        /// </summary>
        private static readonly Dictionary<string, Type> FormulaExpressionOperatorTypes = new Dictionary<string, Type>
        {
            {"(", typeof(OperatorBracketOpen)},
            {")", typeof(OperatorBracketClose)},
            {";", typeof(OperatorArgumentSeparator)},

            {"+", typeof(OperatorAdd)},
            {"-", typeof(OperatorSubtract)},
            {"*", typeof(OperatorMultiply)},
            {"/", typeof(OperatorDivide)},
            {"%", typeof(FunctionModulo)},
            {"==", typeof(OperatorEqual)},
            {"=", typeof(OperatorEqual)},
            {"!=", typeof(OperatorNotEqual)},
            {"<>", typeof(OperatorNotEqual)},
            {"<=", typeof(OperatorLessOrEqual)},
            {"<<", typeof(FunctionShiftLeft)},
            {"<", typeof(OperatorLess)},
            {">=", typeof(OperatorGreaterOrEqual)},
            {">>", typeof(FunctionShiftRight)},
            {">", typeof(OperatorGreater)},
            {"^", typeof(FunctionRaise)},

            {"ABS", typeof(FunctionAbs)},
            {"acosh", typeof(FunctionACosH)},
            {"ACOS", typeof(FunctionACos)},
            {"ANDB", typeof(FunctionAndB)},
            {"AND", typeof(OperatorAnd)},
            {"asinh", typeof(FunctionASinH)},
            {"ASIN", typeof(FunctionASin)},
            {"atanh", typeof(FunctionATanH)},
            {"ATAN", typeof(FunctionATan)},
            {"CEIL", typeof(FunctionCeil)},
            {"COSH", typeof(FunctionCosH)},
            {"COS", typeof(FunctionCos)},
            {"COUNT", typeof(FunctionCount)},
            {"DFF", typeof(FunctionDff)},
            {"DIFF", typeof(FunctionDiff)},
            {"e", typeof(OperandConstantDoubleEulersNumber)},
            {"EDGE_NEG", typeof(FunctionEdgeNeg)},
            {"EDGE_POS", typeof(FunctionEdgePos)},
            {"EXP", typeof(FunctionExp)},
            {"FLOOR", typeof(FunctionFloor)},            
            {"IF", typeof(FunctionIf)},            
            {"INT_ADD", typeof(FunctionIntAdd)},            
            {"int_std", typeof(FunctionIntStd)},
            {"INT_UP", typeof(FunctionIntUp)},
            {"INT", typeof(FunctionInt)},
            {"IS_NOVALUE", typeof(FunctionSignalIsNoValue)},
            {"LN", typeof(FunctionLn)},            
            {"LIN", typeof(FunctionLin)},
            {"lin_tab", typeof(FunctionLinTab)},
            {"lin_ext", typeof(FunctionLinExt)},
            {"lin_int_ext", typeof(FunctionLinIntExt)},
            {"log2", typeof(FunctionLog2)},
            {"LOG", typeof(FunctionLog)},
            {"MAJOR", typeof(FunctionMajor)},
            {"MAX", typeof(FunctionSignalMax)},
            {"MEAN", typeof(FunctionSignalMean)},
            {"MF", typeof(FunctionMf2)},
            {"MINOR", typeof(FunctionMinor)},
            {"MIN", typeof(FunctionSignalMin)},
            {"MOD", typeof(FunctionModulo)},
            {"NOTB", typeof(FunctionNotB)},
            {"ORB", typeof(FunctionOrB)},
            {"OR", typeof(OperatorOr)},
            {"PI", typeof(OperandConstantDoublePi)},
            {"PREV", typeof(FunctionPrev)},
            {"ROUND", typeof(FunctionRound)},
            {"SIGN", typeof(FunctionSign)},
            {"SINH", typeof(FunctionSinH)},
            {"SIN", typeof(FunctionSin)},
            {"SHL", typeof(FunctionShiftLeft)},
            {"SHR", typeof(FunctionShiftRight)},
            {"SQRT", typeof(FunctionSqrt)},
            {"TANH", typeof(FunctionTanH)},
            {"TAN", typeof(FunctionTan)},
            {"TESTBIT", typeof(FunctionTestbit)},
            {"TESTMASKS", typeof(FunctionTestmasks)},
            {"TESTMASK", typeof(FunctionTestmask)},
            {"TFF", typeof(FunctionTff)},
            {"TIMEDIFF", typeof(FunctionTimeDiff)},
            {"TIMER", typeof(FunctionTimer)},
            {"TIME", typeof(FunctionTime)},
            {"truesamples", typeof(FunctionTruesamples)},
                       
            {"XORB", typeof(FunctionXorB)},
            {"XOR", typeof(OperatorXor)},            
        };
        #endregion
        #region classes
        /// <summary>
        /// One lookup table for one table-lookup function. Interpolate and Extrapolate come from
        /// the function kind chosen in ConvertToCTC; the points come from that function's numeric
        /// arguments.
        /// </summary>
        public class Calctable
        {
            public bool Interpolate { get; private set; }

            public bool Extrapolate { get; private set; }

            public Calctable(string prefix, int index, bool interpolate, bool extrapolate)
            {
                // The name carries single quotes of its own; FunctionLinBase adds double quotes
                // around it in the output.
                Name = $"\'{prefix}_calctable_{index}\'";
                Interpolate = interpolate;
                Extrapolate = extrapolate;
                Tablepoints = new List<Tablepoint>();
            }

            /// <summary>
            /// True until Init has been called with at least one pair, and still true after Init
            /// with no values.
            /// </summary>
            public bool NeedsInitialization => Tablepoints.Count == 0;

            public string Name { get; private set; }
            public List<Tablepoint> Tablepoints { get; private set; }

            /// <summary>
            /// Values are read as x,y pairs in order. Init(0, 0, 1, 10) gives the points (0,0) and
            /// (1,10), and an odd count throws ArgumentException before anything changes. Each call
            /// replaces the previous points instead of adding to them.
            /// </summary>
            public void Init(params double[] values)
            {
                if (values.Length % 2 != 0)
                {
                    throw new ArgumentException("Invalid number of arguments");
                }

                Tablepoints = new List<Tablepoint>();
                for (int i = 0; i <= values.Length - 2; i += 2)
                {
                    var tablepoint = new Tablepoint(values[i], values[i + 1]);
                    Tablepoints.Add(tablepoint);
                }
            }
        }
        /// <summary>
        /// One x,y point of a Calctable, set only through the constructor.
        /// </summary>
        public class Tablepoint
        {
            public double X { get; private set; }
            public double Y { get; private set; }

            public Tablepoint(double x, double y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Holds the optional signal list, where each tuple has two alternative names and a flag
        /// that must be true for the signal to pass.
        /// </summary>
        protected class ValidationResources
        {
            private readonly List<Tuple<string, string, bool>> _signals;
            
            public ValidationResources(List<Tuple<string, string, bool>> signals)
            {
                _signals = signals;
            }

            public List<Tuple<string, string, bool>> Signals
            {
                get { return _signals; }
            }
        }

        /// <summary>
        /// Common base of the element classes. It adds group and bracket queries, and a typed view
        /// of the child elements that argument validation uses.
        /// </summary>
        public class FormulaElement : ElementBase
        {
            public FormulaElement()
            {
                
            }

            protected FormulaElement(string ctcString, string ipeString = null)
                : base(ctcString, ipeString)
            {
            }

            public virtual bool IsElementGroup()
            {
                return false;
            }

            public virtual bool IsBracketStatement()
            {
                return false;
            }

            /// <summary>
            /// Hides the base method and returns null when the child is not a FormulaElement,
            /// because the result of the as-cast is returned unchanged.
            /// </summary>
            public new FormulaElement GetChildElement(int index)
            {
                return base.GetChildElement(index) as FormulaElement;
            }
        }

        public class FormulaElementGroup : FormulaElement
        {
            /// <summary>
            /// The given list becomes the child list itself. With wrapInBrackets, the bracket
            /// elements are inserted into that same list object, so the caller's list changes too.
            /// </summary>
            protected FormulaElementGroup(List<ElementBase> elements, bool wrapInBrackets)
            {
                _childElements = elements;
                if (wrapInBrackets)
                {
                    _childElements.Insert(0, new OperatorBracketOpen());
                    _childElements.Add(new OperatorBracketClose());
                }
            }

            public FormulaElementGroup(List<ElementBase> elements)
                : this(elements, false)
            { }

            public override bool IsElementGroup()
            {
                return true;
            }

            /// <summary>
            /// A group counts as an operand, or as a quoted operand, only when it holds exactly one
            /// child of that kind. That lets a bracketed single name still pass argument checks.
            /// </summary>
            public override bool IsOperand()
            {
                return GetChildElementCount() == 1 && GetChildElement(0).IsOperand();
            }

            public override bool IsWrappedOperand()
            {
                return GetChildElementCount() == 1 && GetChildElement(0).IsWrappedOperand();
            }

            /// <summary>
            /// A group counts as a function only if it has more than two children and the first is
            /// a function.
            /// </summary>
            public override bool IsFunction()
            {
                return GetChildElementCount() > 2 && GetChildElement(0).IsFunction();
            }

            public override bool IsFunctionWithVariableArgumentCount()
            {

                return GetChildElementCount() > 2 && GetChildElement(0).IsFunctionWithVariableArgumentCount();
            }

            /// <summary>
            /// Text of a group is its children's texts joined with nothing in between.
            /// </summary>
            public override string Text
            {
                get
                {
                    var result = string.Empty;
                    foreach (var element in _childElements)
                    {
                        result += element.Text;
                    }
                    return result;
                }
            }
            
            /// <summary>
            /// With more or fewer than one child, the whole joined text is returned in place of a
            /// single operand name.
            /// </summary>
            public override string GetWrappedOperandName()
            {
                if (GetChildElementCount() != 1)
                {
                    return Text;
                }
                return GetChildElement(0).GetWrappedOperandName();
            }

            /// <summary>
            /// Has an effect only on a single-child group; otherwise the call is ignored.
            /// </summary>
            public override void SetElementText(string ctcString = null, string ipeString = null)
            {
                if (GetChildElementCount() == 1)
                {
                    GetChildElement(0).SetElementText(ctcString, ipeString);
                }
            }

            /// <summary>
            /// Output of a group is its children's outputs joined in order, bracket elements
            /// included when present.
            /// </summary>
            public override string ConvertToCTC()
            {
                var result = string.Empty;
                foreach (var element in _childElements)
                {
                    result += element.ConvertToCTC();
                }

                return result;
            }
        }

        /// <summary>
        /// A group whose child list starts and ends with bracket elements; it reports
        /// IsBracketStatement for the base class's checks.
        /// </summary>
        public class BracketStatement : FormulaElementGroup
        {
            public BracketStatement(List<ElementBase> elements)
                : base(elements, true)
            { }

            public override bool IsBracketStatement()
            {
                return true;
            }
        }

        public class OperatorBracketOpen : FormulaElement
        {
            public OperatorBracketOpen()
                : base("(") { }

            public override bool IsBracketOpen()
            {
                return true;
            }

            /// <summary>
            /// "(" may start a formula or follow anything except an operand, which rules out forms
            /// like "2(3)".
            /// </summary>
            public override bool CanFollow(ElementBase previousElement)
            {
                if (previousElement == null)
                {
                    return true;
                }

                if (previousElement.IsOperand())
                {
                    return false;
                }

                return true;
            }
        }
        public class OperatorBracketClose : FormulaElement
        {
            public OperatorBracketClose()
                : base(")") { }

            public override bool IsBracketClose()
            {
                return true;
            }

            /// <summary>
            /// ")" needs something before it, and may not directly follow a math operator, a
            /// separator or a function name, so "(2+)" and "f;)" are rejected.
            /// </summary>
            public override bool CanFollow(ElementBase previousElement)
            {
                if (previousElement == null)
                {
                    return false;
                }

                if (previousElement.IsMathOperator())
                {
                    return false;
                }

                if (previousElement.IsArgumentSeparator())
                {
                    return false;
                }

                if (previousElement.IsFunction())
                {
                    return false;
                }

                return true;
            }
        }
        public class OperatorArgumentSeparator : FormulaElement
        {
            /// <summary>
            /// The input writes ';' between arguments and the output uses ','.
            /// </summary>
            public OperatorArgumentSeparator()
                : base(",", ";") { }

            public override bool IsArgumentSeparator()
            {
                return true;
            }

            /// <summary>
            /// A separator needs a value before it, so it may not be first or follow an operator,
            /// another separator or "(".
            /// </summary>
            public override bool CanFollow(ElementBase previousElement)
            {
                if (previousElement == null)
                {
                    return false;
                }

                if (previousElement.IsMathOperator())
                {
                    return false;
                }

                if (previousElement.IsArgumentSeparator())
                {
                    return false;
                }

                if (previousElement.IsBracketOpen())
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Base of the infix operators. The first constructor argument is the output text and the
        /// optional second is the input spelling.
        /// </summary>
        public class OperatorMath : FormulaElement
        {
            protected OperatorMath(string ctcString, string ipeString = null)
                : base(ctcString, ipeString)
            { }

            public override bool IsMathOperator()
            {
                return true;
            }

            public override string ConvertToCTC()
            {
                // The output form is padded with one space on each side, so "+" becomes " + ".
                return $" {_ctc} ";
            }

            public override bool CanFollow(ElementBase previousElement)
            {
                if (previousElement == null)
                {
                    return false;
                }

                if (previousElement.IsMathOperator())
                {
                    return false;
                }

                // Only minus may follow "(" or a separator, which allows a leading sign as in
                // "(-x)". Every other operator needs a value on its left.
                if (!(this is OperatorSubtract))
                {
                    if (previousElement.IsArgumentSeparator())
                    {
                        return false;
                    }

                    if (previousElement.IsBracketOpen())
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Both "=" and "==" in the input map here, and both produce "==".
        /// </summary>
        public class OperatorEqual : OperatorMath
        {
            public OperatorEqual()
                : base("==", "=")
            { }
        }
        public class OperatorNotEqual : OperatorMath
        {
            public OperatorNotEqual()
                : base("!=", "<>")
            { }
        }
        public class OperatorLess : OperatorMath
        {
            public OperatorLess()
                : base("<")
            { }
        }
        public class OperatorLessOrEqual : OperatorMath
        {
            public OperatorLessOrEqual()
                : base("<=")
            { }
        }
        public class OperatorGreater : OperatorMath
        {
            public OperatorGreater()
                : base(">")
            { }
        }
        public class OperatorGreaterOrEqual : OperatorMath
        {
            public OperatorGreaterOrEqual()
                : base(">=")
            { }
        }
        public class OperatorAdd : OperatorMath
        {
            public OperatorAdd()
                : base("+")
            { }
        }
        public class OperatorSubtract : OperatorMath
        {
            public OperatorSubtract()
                : base("-")
            { }
        }
        public class OperatorMultiply : OperatorMath
        {
            public OperatorMultiply()
                : base("*")
            { }
        }
        public class OperatorDivide : OperatorMath
        {
            public OperatorDivide()
                : base("/")
            { }
        }
        /// <summary>
        /// The logical operators are written in uppercase in the input and produced in lowercase.
        /// </summary>
        public class OperatorAnd : OperatorMath
        {
            public OperatorAnd()
                : base("and", "AND")
            { }
        }
        public class OperatorOr : OperatorMath
        {
            public OperatorOr()
                : base("or", "OR")
            { }
        }
        public class OperatorXor : OperatorMath
        {
            public OperatorXor()
                : base("xor", "XOR")
            { }
        }

        /// <summary>
        /// Base of the named functions. Its output text is a format string with numbered
        /// placeholders for the arguments, as FunctionLinBase's string.Format call shows. By
        /// default a function has one argument of any type.
        /// </summary>
        public class FunctionBase : FormulaElement
        {
            protected FunctionBase(string ctcString, string ipeString)
                : base(ctcString, ipeString)
            { }

            public override bool IsFunction()
            {
                return true;
            }

            /// <summary>
            /// A new array is returned on every call, so callers cannot change the types that later
            /// calls see.
            /// </summary>
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Any };
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new[] { FunctionArgumentWrapping.Unspecified };
            }

            /// <summary>
            /// A function may not follow ")" or an operand. After another function it is allowed
            /// only when that one is infix, so "2 ^ SIN(x)" passes but "SIN COS" does not.
            /// </summary>
            public override bool CanFollow(ElementBase previousElement)
            {
                if (previousElement == null)
                {
                    return true;
                }

                if (previousElement.IsBracketClose())
                {
                    return false;
                }

                if (previousElement.IsOperand())
                {
                    return false;
                }

                // IsFunctionWithPrecedingAndFollowingArgument is true only for the infix kind
                // below.
                if (previousElement.IsFunction() && !previousElement.IsFunctionWithPrecedingAndFollowingArgument())
                {
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// Infix functions take one argument on the left and one on the right: "a ^ b" becomes
        /// pow(a,b), with the left value in {0}.
        /// </summary>
        public class Function1Pre1Fol : FunctionBase
        {
            protected Function1Pre1Fol(string ctcString, string ipeString)
                : base(ctcString, ipeString)
            { }

            public override bool IsFunctionWithPrecedingAndFollowingArgument()
            {
                return true;
            }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Any, FunctionArgumentType.Any };
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new[] { FunctionArgumentWrapping.Unspecified, FunctionArgumentWrapping.Unspecified };
            }

            public override int GetExpectedPrecedingArgumentCount()
            {
                return 1;
            }

            public override int GetExpectedFollowingArgumentCount()
            {
                return 1;
            }

            /// <summary>
            /// An infix function needs a value on its left, so it cannot come first or follow "(",
            /// a function, a separator or a math operator.
            /// </summary>
            public override bool CanFollow(ElementBase previousElement)
            {
                if (previousElement == null)
                {
                    return false;
                }

                if (previousElement.IsBracketOpen())
                {
                    return false;
                }

                if (previousElement.IsFunction())
                {
                    return false;
                }

                if (previousElement.IsArgumentSeparator())
                {
                    return false;
                }
                
                if (previousElement.IsMathOperator())
                {
                    return false;
                }
                          
                return true;
            }
        }
        /// <summary>
        /// "^" and the keyword forms below are all infix; "%" and "MOD" share FunctionModulo.
        /// </summary>
        public class FunctionRaise : Function1Pre1Fol
        {
            public FunctionRaise()
                : base("pow({0},{1})", "^") { }
        }
        public class FunctionShiftLeft : Function1Pre1Fol
        {
            public FunctionShiftLeft()
                : base("shl({0},{1})", "SHL") { }
        }
        public class FunctionShiftRight : Function1Pre1Fol
        {
            public FunctionShiftRight()
                : base("shr({0},{1})", "SHR") { }
        }
        public class FunctionModulo : Function1Pre1Fol
        {
            public FunctionModulo()
                : base("fmod({0},{1})", "MOD") { }
        }
        public class FunctionAndB : Function1Pre1Fol
        {
            public FunctionAndB()
                : base("bit_and({0},{1})", "ANDB") { }
        }
        public class FunctionOrB : Function1Pre1Fol
        {
            public FunctionOrB()
                : base("bit_or({0},{1})", "ORB") { }
        }
        public class FunctionXorB : Function1Pre1Fol
        {
            public FunctionXorB()
                : base("bit_xor({0},{1})", "XORB") { }
        }
        /// <summary>
        /// The single-argument functions below differ only in their output format and input
        /// keyword.
        /// </summary>
        public class FunctionAbs : FunctionBase
        {
            public FunctionAbs()
                : base("abs({0})", "ABS") { }
        }
        public class FunctionACos : FunctionBase
        {
            public FunctionACos()
                : base("acos({0})", "ACOS") { }
        }
        public class FunctionACosH : FunctionBase
        {
            public FunctionACosH()
                : base("acosh({0})", "acosh") { }
        }
        public class FunctionASin : FunctionBase
        {
            public FunctionASin()
                : base("asin({0})", "ASIN") { }
        }
        public class FunctionASinH : FunctionBase
        {
            public FunctionASinH()
                : base("asinh({0})", "asinh") { }
        }
        public class FunctionATan : FunctionBase
        {
            public FunctionATan()
                : base("atan({0})", "ATAN") { }
        }
        public class FunctionATanH : FunctionBase
        {
            public FunctionATanH()
                : base("atanh({0})", "atanh") { }
        }
        public class FunctionCos : FunctionBase
        {
            public FunctionCos()
                : base("cos({0})", "COS") { }
        }
        public class FunctionSin : FunctionBase
        {
            public FunctionSin()
                : base("sin({0})", "SIN") { }
        }
        public class FunctionTan : FunctionBase
        {
            public FunctionTan()
                : base("tan({0})", "TAN") { }
        }
        public class FunctionCosH : FunctionBase
        {
            public FunctionCosH()
                : base("cosh({0})", "COSH") { }
        }
        public class FunctionSinH : FunctionBase
        {
            public FunctionSinH()
                : base("sinh({0})", "SINH") { }
        }
        public class FunctionTanH : FunctionBase
        {
            public FunctionTanH()
                : base("tanh({0})", "TANH") { }
        }
        public class FunctionNotB : FunctionBase
        {
            public FunctionNotB()
                : base("bit_not({0})", "NOTB") { }
        }        
        public class FunctionCeil : FunctionBase
        {
            public FunctionCeil()
                : base("ceil({0})", "CEIL") { }
        }
        public class FunctionFloor : FunctionBase
        {
            public FunctionFloor()
                : base("floor({0})", "FLOOR") { }
        }
        public class FunctionTff : FunctionBase
        {
            public FunctionTff()
                : base("tff({0})", "TFF") { }
        }
        public class FunctionDiff : FunctionBase
        {
            public FunctionDiff()
                : base("stddiff({0})", "DIFF") { }
        }
        public class FunctionEdgeNeg : FunctionBase
        {
            public FunctionEdgeNeg()
                : base("edge_neg({0})", "EDGE_NEG") { }
        }
        public class FunctionEdgePos : FunctionBase
        {
            public FunctionEdgePos()
                : base("edge_pos({0})", "EDGE_POS") { }
        }
        public class FunctionExp : FunctionBase
        {
            public FunctionExp()
                : base("exp({0})", "EXP") { }
        }
        public class FunctionIntAdd : FunctionBase
        {
            public FunctionIntAdd()
                : base("sampleint_add({0})", "INT_ADD") { }
        }
        public class FunctionIntUp : FunctionBase
        {
            public FunctionIntUp()
                : base("sampleint({0})", "INT_UP") { }
        }
        public class FunctionInt : FunctionBase
        {
            public FunctionInt()
                : base("sampleint_up({0})", "INT") { }
        }
        public class FunctionIntStd : FunctionBase
        {
            public FunctionIntStd()
                : base("stdint({0})", "int_std") { }
        }
        public class FunctionLn : FunctionBase
        {
            public FunctionLn()
                : base("ln({0})", "LN") { }
        }
        public class FunctionLog : FunctionBase
        {
            public FunctionLog()
                : base("log10({0})", "LOG") { }
        }
        public class FunctionLog2 : FunctionBase
        {
            public FunctionLog2()
                : base("log2({0})", "log2") { }
        }
        public class FunctionTime : FunctionBase
        {
            public FunctionTime()
                : base("time({0})", "TIME") { }
        }
        public class FunctionPrev : FunctionBase
        {
            public FunctionPrev()
                : base("delay({0})", "PREV") { }
        }
        public class FunctionRound : FunctionBase
        {
            public FunctionRound()
                : base("rint({0})", "ROUND") { }
        }
        public class FunctionSign : FunctionBase
        {
            public FunctionSign()
                : base("sign({0})", "SIGN") { }
        }
        public class FunctionSqrt : FunctionBase
        {
            public FunctionSqrt()
                : base("sqrt({0})", "SQRT") { }
        }
        public class FunctionTestmask : FunctionBase
        {
            public FunctionTestmask()
                : base("test_mask({0})", "TESTMASK") { }
        }
        public class FunctionTruesamples : FunctionBase
        {
            public FunctionTruesamples()
                : base("truesamples({0})", "truesamples") { }
        }
        /// <summary>
        /// Used instead of FunctionSignalMean when the converter is built with meanIsMovingavg
        /// true.
        /// </summary>
        public class FunctionMovingavg : FunctionBase
        {
            public FunctionMovingavg()
                : base("movingavg({0})", "MEAN") { }
        }

        /// <summary>
        /// The single argument must be a Signal, and the output uses it twice in one comparison.
        /// </summary>
        public class FunctionSignalIsNoValue : FunctionBase
        {
            public FunctionSignalIsNoValue()
                : base("({0}!={0})", "IS_NOVALUE") { }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Signal };
            }
        }

        /// <summary>
        /// Output appends a suffix to the signal argument, so MAX("a") gives the wrapped form of a
        /// followed by ".max"; the argument must be a Signal.
        /// </summary>
        public class FunctionSignalMax : FunctionBase
        {
            public FunctionSignalMax()
                : base("{0}.max", "MAX") { }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Signal };
            }
        }
        public class FunctionSignalMin : FunctionBase
        {
            public FunctionSignalMin()
                : base("{0}.min", "MIN") { }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Signal };
            }
        }

        public class FunctionSignalMean : FunctionBase
        {
            public FunctionSignalMean()
                : base("{0}.avg", "MEAN") { }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Signal };
            }
        }

        /// <summary>
        /// Base for functions that take exactly two following arguments of any type.
        /// </summary>
        public class Function2Fol : FunctionBase
        {
            protected Function2Fol(string ctcString, string ipeString)
                : base(ctcString, ipeString)
            { }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Any, FunctionArgumentType.Any };
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new[] { FunctionArgumentWrapping.Unspecified, FunctionArgumentWrapping.Unspecified };
            }
        }
        public class FunctionCount : Function2Fol
        {
            public FunctionCount()
                : base("count({0},{1})", "COUNT") { }
        }
        public class FunctionDff : Function2Fol
        {
            public FunctionDff()
                : base("dff({0},{1})", "DFF") { }
        }
        public class FunctionMajor : Function2Fol
        {
            public FunctionMajor()
                : base("max({0},{1})", "MAJOR") { }
        }
        public class FunctionMinor : Function2Fol
        {
            public FunctionMinor()
                : base("min({0},{1})", "MINOR") { }
        }
        /// <summary>
        /// The parser starts every "MF" as this two-argument form and swaps it for FunctionMf3 when
        /// a second separator appears in its brackets.
        /// </summary>
        public class FunctionMf2 : Function2Fol
        {
            public FunctionMf2()
                : base("mf({0},{1})", "MF") { }
        }
        public class FunctionTestbit : Function2Fol
        {
            public FunctionTestbit()
                : base("test_bit({0},{1})", "TESTBIT") { }
        }
        public class FunctionTestmasks : Function2Fol
        {
            public FunctionTestmasks()
                : base("test_masks({0},{1})", "TESTMASKS") { }
        }
        public class FunctionTimeDiff : Function2Fol
        {
            public FunctionTimeDiff()
                : base("timediff({0},{1})", "TIMEDIFF") { }
        }
        public class FunctionTimer : Function2Fol
        {
            public FunctionTimer()
                : base("timer({0},{1})", "TIMER") { }
        }

        /// <summary>
        /// Base for functions that take exactly three following arguments of any type.
        /// </summary>
        public class Function3Fol : FunctionBase
        {
            protected Function3Fol(string ctcString, string ipeString)
                : base(ctcString, ipeString) { }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Any, FunctionArgumentType.Any, FunctionArgumentType.Any };
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new[] { FunctionArgumentWrapping.Unspecified, FunctionArgumentWrapping.Unspecified, FunctionArgumentWrapping.Unspecified };
            }
        }
        public class FunctionIf : Function3Fol
        {
            public FunctionIf()
                : base("if({0},{1},{2})", "IF") { }
        }
        /// <summary>
        /// Same input keyword as FunctionMf2 but a different output name; it is only created by the
        /// separator count in ParseNextElement.
        /// </summary>
        public class FunctionMf3 : Function3Fol
        {
            public FunctionMf3()
                : base("mfr({0},{1},{2})", "MF") { }
        }        

        /// <summary>
        /// Table lookup: the first argument is the input value, and every later one is a number
        /// that fills the attached Calctable as x,y pairs. Calctable must be set by ConvertToCTC on
        /// the converter before this element's own ConvertToCTC runs.
        /// </summary>
        public class FunctionLinBase : FunctionBase
        {
            protected FunctionLinBase(string ctcString, string ipeString)
                : base(ctcString, ipeString)
            { }

            public Calctable Calctable { get; set; }

            public override bool IsFunctionWithVariableArgumentCount()
            {
                return true;
            }

            /// <summary>
            /// The argument count may lie between 5 and 33, as used by the separator count in
            /// ParseNextElement.
            /// </summary>
            public override int GetVariableArgumentCountMin()
            {
                return 5;
            }

            public override int GetVariableArgumentCountMax()
            {
                return 33;
            }

            /// <summary>
            /// Builds one type per counted argument: Any for the input, then NumericValue for each
            /// table value. A count of 5 gives Any followed by four NumericValue.
            /// </summary>
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                var arguments = new List<FunctionArgumentType> { FunctionArgumentType.Any };
                for (int i = 1; i < VariableArgumentCount; i++)
                {
                    arguments.Add(FunctionArgumentType.NumericValue);
                }

                return arguments.ToArray();
            }
            
            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return GetVariableArgumentWrapping();
            }

            /// <summary>
            /// Produces the output text and, as a side effect, fills the Calctable with the numeric
            /// arguments.
            /// </summary>
            public override string ConvertToCTC()
            {
                var arguments = new List<string>();
                for (int childElementIndex = 0; childElementIndex < _childElements.Count; childElementIndex++)
                {
                    ElementBase childElement = _childElements[childElementIndex];
                    string argumentString = childElement.ConvertToCTC();
                    if (childElement.IsWrappedOperand())
                    {
                        // A quoted argument is replaced by its wrapped name, chosen by the
                        // wrapping rule at the same position.
                        argumentString = GetWrappedName(childElement, GetArgumentWrapping()[childElementIndex]);
                    }
                    arguments.Add(argumentString);
                }

                // Arguments after the first must parse as invariant-culture numbers; anything else
                // is thrown as InvalidOperand and caught in the converter's constructor.
                var doubleArguments = new List<double>();
                for (int i = 1; i < arguments.Count; i++)
                {
                    if (double.TryParse(arguments[i], NumberStyles.Number, CultureInfo.InvariantCulture, out double result))
                    {
                        doubleArguments.Add(result);
                    }
                    else
                    {
                        throw new SyntaxConverterException(new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InvalidOperand, _childElements[i].Text));
                    }
                }

                // Init throws ArgumentException on an odd count of values, so the numbers after
                // the input must come in pairs.
                Calctable.Init(doubleArguments.ToArray());
                // Only the table name and the input reach the output. LIN(x;0;0;1;10) with prefix
                // "pfx" and index 0 gives calctable("'pfx_calctable_0'",x), where x is the input's
                // output form.
                return string.Format(_ctc, $"\"{Calctable.Name}\"", arguments[0]);
            }
        }
        /// <summary>
        /// The four table functions share the same output format and differ only in the interpolate
        /// and extrapolate flags set when the converter attaches their tables.
        /// </summary>
        public class FunctionLin : FunctionLinBase
        {
            public FunctionLin()
                : base("calctable({0},{1})", "LIN") { }
        }
        public class FunctionLinTab : FunctionLinBase
        {
            public FunctionLinTab()
                : base("calctable({0},{1})", "lin_tab") { }
        }
        public class FunctionLinExt : FunctionLinBase
        {
            public FunctionLinExt()
                : base("calctable({0},{1})", "lin_ext") { }
        }
        public class FunctionLinIntExt : FunctionLinBase
        {
            public FunctionLinIntExt()
                : base("calctable({0},{1})", "lin_int_ext") { }
        }        

        /// <summary>
        /// Base of all operands. The name is both the element text and the output text, and no
        /// separate input spelling is passed.
        /// </summary>
        public class OperandBase : FormulaElement
        {
            protected OperandBase(string name)
                : base(name, null)
            { }

            public override bool IsOperand()
            {
                return true;
            }
        }

        /// <summary>
        /// A number or named constant written without quotes.
        /// </summary>
        public class OperandUnwrapped : OperandBase
        {
            public OperandUnwrapped(string name)
                : base(name)
            { }

            public override bool CanFollow(ElementBase previousElement)
            {
                if (previousElement == null)
                {
                    return true;
                }

                if (previousElement.IsFunction() && previousElement.GetExpectedPrecedingArgumentCount() == 0)
                {
                    return false;
                }

                // Because the number pattern keeps a leading minus, "x -1" produces an operand
                // followed by "-1". Such a negative operand may follow ")" or another operand; any
                // other unquoted operand may not.
                if (previousElement.IsBracketClose() && !Text.StartsWith("-"))
                {
                    return false;
                }

                if (previousElement.IsOperand() && !Text.StartsWith("-"))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Numeric operand whose text is the value formatted with the invariant culture, so 2.5
        /// becomes "2.5" in every locale.
        /// </summary>
        public class OperandDoubleValue : OperandUnwrapped
        {
            protected OperandDoubleValue(string constantName)
                : base(constantName)
            { }

            public OperandDoubleValue(double value)
                : base(value.ToString(CultureInfo.InvariantCulture))
            { }
        }
        /// <summary>
        /// The constants PI and e output the fixed names "_pi" and "_e" instead of a numeric value.
        /// </summary>
        public class OperandConstantDoublePi : OperandDoubleValue
        {
            public OperandConstantDoublePi()
                : base("_pi") { }
        }
        public class OperandConstantDoubleEulersNumber : OperandDoubleValue
        {
            public OperandConstantDoubleEulersNumber()
                : base("_e") { }
        }
                
        /// <summary>
        /// A name given in double quotes in the input; it passes Signal-type argument checks.
        /// </summary>
        public class OperandWrapped : OperandBase
        {
            public OperandWrapped(string name)
                : base(name)
            { }

            public override bool IsWrappedOperand()
            {
                return true;
            }

            /// <summary>
            /// A quoted name may not follow ")" or a function that takes no left argument, but it
            /// is not barred after another operand.
            /// </summary>
            public override bool CanFollow(ElementBase previousElement)
            {
                if (previousElement == null)
                {
                    return true;
                }

                if (previousElement.IsBracketClose())
                {
                    return false;
                }

                if (previousElement.IsFunction() && previousElement.GetExpectedPrecedingArgumentCount() == 0)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Output goes through the base class's WrapVariableCTC instead of using the name as it
            /// stands.
            /// </summary>
            public override string ConvertToCTC()
            {
                return WrapVariableCTC(Text);
            }
        }
        #endregion
    }
}

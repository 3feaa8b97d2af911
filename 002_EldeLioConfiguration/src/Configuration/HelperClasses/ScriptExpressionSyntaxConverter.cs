/*
 * Converts a script expression from the IPE form (upper-case keywords, ';' between arguments,
 * quoted names) into a CTC expression string, checks it, and builds the variable and function
 * lists for the script expression editor. The constructor stores the expression and the lookup
 * lists, then runs ConvertToCTC at once. ParseNextElement is the tokenizing override: it reads one
 * element at the current position from whitespace, numbers, the keyword table or quoted names.
 * Each nested element class supplies its own CanFollow ordering rule, its argument types and its
 * CTC template. ValidateFunctionStatement checks quoted arguments against ValidationResources. The
 * outcome lands in ExpressionCTC, Error and ContainsHTML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Visual.Dialogs;

namespace EldeLio.Configuration.HelperClasses
{
    /// <summary>
    /// ConvertToCTC is private and is called only from the constructor, so ExpressionCTC, Error and
    /// ContainsHTML always reflect the expression and lookup lists given at construction; a new
    /// expression needs a new instance.
    /// </summary>
    public class ScriptExpressionSyntaxConverter : SyntaxConverterBase
    {
        #region Private members

        /// <summary>
        /// Built once in the constructor and read only by ValidateFunctionStatement; any list
        /// inside it may be null, which turns off the check for that argument kind.
        /// </summary>
        private readonly ValidationResources _validationResources;

        /// <summary>
        /// ParseNextElement walks this table in enumeration order and takes the first key the
        /// remaining text starts with, so a key that is a prefix of another must come after it: if
        /// "AND" stood before "ANDB", the text "ANDB" would become AND followed by a stray "B". The
        /// order relies on the dictionary enumerating in insertion order. Keys are matched
        /// case-sensitively. Each type is created through Activator with its public parameterless
        /// constructor, so every type listed here needs one. Keywords are tried after numbers and
        /// before quoted operands.
        /// </summary>
        private static readonly Dictionary<string, Type> ScriptExpressionOperatorTypes = new Dictionary<string, Type>
        {
            {"(", typeof(OperatorBracketOpen)},
            {")", typeof(OperatorBracketClose)},
            {";", typeof(OperatorArgumentSeparator)},
            {"+", typeof(OperatorAdd)},
            {"-", typeof(OperatorSubtract)},
            {"*", typeof(OperatorMultiply)},
            {"/", typeof(OperatorDivide)},
            {"MOD", typeof(OperatorModulo)},
            {"=", typeof(OperatorEqual)},
            {"<>", typeof(OperatorNotEqual)}, // must be placed BEFORE "<"
            {"<=", typeof(OperatorLessOrEqual)}, // must be placed BEFORE "<"
            {"<", typeof(OperatorLess)},
            {">=", typeof(OperatorGreaterOrEqual)}, // must be placed BEFORE ">"
            {">", typeof(OperatorGreater)},
            {"ANDB", typeof(OperatorAndB)}, // must be placed BEFORE "AND"
            {"AND", typeof(OperatorAnd)},
            {"ORB", typeof(OperatorOrB)}, // must be placed BEFORE "OR"
            {"OR", typeof(OperatorOr)},
            {"XORB", typeof(OperatorXorB)}, // must be placed BEFORE "XOR"
            {"XOR", typeof(OperatorXor)},
            {"TEXT", typeof(FunctionText)},
            {"SIGNAL_DESCRIPTION", typeof(FunctionSignalDescription)},
            {"SIGNAL_NAME", typeof(FunctionSignalName)},
            {"SIGNAL_OFFSET", typeof(FunctionSignalOffset)},
            {"SIGNAL_RAW", typeof(FunctionSignalRaw)},
            {"SIGNAL_SCALE", typeof(FunctionSignalScale)},
            {"SIGNAL_UNIT", typeof(FunctionSignalUnit)},
            {"SIGNAL_VALUE_STRING", typeof(FunctionSignalValueString)},
            {"SIGNAL_VALUE", typeof(FunctionSignalValue)},
            {"TRIGGER_COUNT", typeof(FunctionTriggerCount)},
            {"TRIGGER_LEVEL", typeof(FunctionTriggerLevel)},
            {"TRIGGER_POSTTIME", typeof(FunctionTriggerPosttime)},
            {"TRIGGER_PRETIME", typeof(FunctionTriggerPretime)},
            {"TRIGGER_STATE", typeof(FunctionTriggerState)},
            {"METHOD_DATAFILES", typeof(FunctionMethodDatafiles)},
            {"METHOD_DATASIZE", typeof(FunctionMethodDatasize)},
            {"METHOD_POSTTIME", typeof(FunctionMethodPosttime)},
            {"METHOD_PRETIME", typeof(FunctionMethodPretime)},
            {"METHOD_SNAPSHOTFILES", typeof(FunctionMethodSnapshotfiles)},
            {"METHOD_SNAPSHOTSIZE", typeof(FunctionMethodSnapshotsize)},
            {"METHOD_SNAPSHOTS", typeof(FunctionMethodSnapshots)},
            {"METHOD_STATE", typeof(FunctionMethodState)},
            {"PARAMETER_VALUE", typeof(FunctionParameterValue)},
            {"STATION_CONNECTED", typeof(FunctionStationConnected)},
            {"STATION_VERSIONCHECK_RESULT", typeof(FunctionStationVersioncheckResult)},
            {"STATION_VERSIONCHECK_VERSION", typeof(FunctionStationVersioncheckVersion)},
            {"DAQ_CONFIGURED", typeof(FunctionDaqConfigured)},
            {"DAQ_STARTED", typeof(FunctionDaqStarted)},
            {"PARTITION_TOTAL", typeof(FunctionPartitionTotal)},
            {"PARTITION_USED_MB", typeof(FunctionPartitionUsedMb)},
            {"PARTITION_USED_PERCENT", typeof(FunctionPartitionUsedPercent)},
            {"DATASET_SIZE", typeof(FunctionDatasetSize)},
            {"DATASET_ID_GLOBAL", typeof(FunctionDatasetGlobalId)},
            {"DATASET_ID_LOCAL", typeof(FunctionDatasetLocalId)},
            {"SYSTEM_TIME_FORMATTED", typeof(OperandSystemTimeFormatted)},  // must be placed BEFORE "SYSTEM_TIME"
            {"SYSTEM_TIME", typeof(OperandSystemTime)},
            {"MEAS_TIME_FORMATTED", typeof(OperandMeasTimeFormatted)},  // must be placed BEFORE "MEAS_TIME"
            {"MEAS_TIME", typeof(OperandMeasTime)},
            {"TO_CHAR", typeof(FunctionToChar)},
            {"TO_HEX_FULL", typeof(FunctionToHexFull)},  // must be placed BEFORE "TO_HEX"
            {"TO_HEX", typeof(FunctionToHex)},
            {"TO_ASCII", typeof(FunctionToAscii)},
            {"TO_INTEGER", typeof(FunctionToInteger)},
            {"COUNT_DATASETS_CLOSED", typeof(OperandCountDatasetsClosed)},
            {"CHECK_BUS", typeof(FunctionCheckBus2)},
            {"IS_VALID_SIGNAL", typeof(FunctionIsValidSignal)},
            {"IS_VALID_METHOD", typeof(FunctionIsValidMethod)},
            {"IS_VALID_DATAFILE", typeof(FunctionIsValidDatafile)},
            {"ACOS", typeof(FunctionACos)},
            {"ASIN", typeof(FunctionASin)},
            {"ATAN", typeof(FunctionATan)},
            {"COSH", typeof(FunctionCosH)},
            {"SINH", typeof(FunctionSinH)},
            {"TANH", typeof(FunctionTanH)},
            {"COS", typeof(FunctionCos)},
            {"SIN", typeof(FunctionSin)},
            {"TAN", typeof(FunctionTan)},
            {"EXP", typeof(FunctionExp)},
            {"LOG", typeof(FunctionLog)},
            {"LN", typeof(FunctionLn)},
            {"POW", typeof(FunctionPow2)},
            {"SQRT", typeof(FunctionSqrt)},
            {"CEIL", typeof(FunctionCeil)},
            {"FLOOR", typeof(FunctionFloor)},
            {"ABS", typeof(FunctionAbs)},
            {"CRC8_SUM", typeof(FunctionCrc8Sum)},
            {"NOTB", typeof(FunctionNotB)},
            {"FRONTNUMBER", typeof(OperandFrontnumber)},
            {"SPECIAL_VIN", typeof(OperandSpecialVin)},
            {"SPECIAL_ODO", typeof(OperandSpecialOdo)},
        };

        #endregion

        #region Protected parts

        // encapsulation/simplification of some method parameters
        protected class ValidationResources
        {
            /// <summary>
            /// Backs Signals; ValidateFunctionStatement matches an argument on Item1 first and uses
            /// Item2 only when no Item1 matches.
            /// </summary>
            private readonly List<Tuple<String,String,Boolean>> _signals;

            /// <summary>
            /// Backs Triggers; matched on Item1 only, with Item2 as the active flag.
            /// </summary>
            private readonly List<Tuple<String, Boolean>> _triggers;

            /// <summary>
            /// Backs Methods; Item3 decides whether an entry is accepted where a RingbufferMethod
            /// argument is expected, Item2 whether it is active.
            /// </summary>
            private readonly List<Tuple<String,Boolean,Boolean>> _methods;

            /// <summary>
            /// Backs ProjParams; keys are matched exactly and the value of a found key becomes the
            /// argument's new text.
            /// </summary>
            private readonly Dictionary<String, String> _projParams;

            /// <summary>
            /// Backs Stations; matched on Item1, Item2 is the active flag.
            /// </summary>
            private readonly List<Tuple<String, Boolean>> _stations;

            /// <summary>
            /// Backs DaqLists; Item2 alone validates a station argument, and the pair (Item1,
            /// Item2) validates a DAQ list argument.
            /// </summary>
            private readonly List<Tuple<String, String, Boolean>> _daqLists;

            /// <summary>
            /// Backs Datasets; matched on Item1, Item2 is the active flag.
            /// </summary>
            private readonly List<Tuple<String, Boolean>> _datasets;

            /// <summary>
            /// Backs DataFiles; consulted for method arguments only when no entry in Methods has
            /// that exact Item1.
            /// </summary>
            private readonly List<Tuple<String, Boolean, Boolean>> _dataFiles;

            /// <summary>
            /// Backs Partitions; matched on Item1, Item2 is the validity flag.
            /// </summary>
            private readonly List<Tuple<String, Boolean>> _partitions;

            /// <summary>
            /// Backs BusConnectors; plain names with no active flag, so a single exact match is
            /// enough.
            /// </summary>
            private readonly List<String> _busConnectors;

            /// <summary>
            /// Stores the given list and dictionary instances themselves, not copies, so later
            /// changes made by the caller are seen during validation. Any argument may be null;
            /// ValidateFunctionStatement then accepts every name of that argument type without a
            /// lookup.
            /// </summary>
            public ValidationResources(List<Tuple<String, String, Boolean>> signals, List<Tuple<String, Boolean>> triggers, List<Tuple<String, Boolean, Boolean>> methods, Dictionary<String, String> projParams, 
                List<Tuple<String, Boolean>> stations, List<Tuple<String, string, Boolean>> daqLists, List<Tuple<String, Boolean>> datasets, List<Tuple<String, Boolean, Boolean>> dataFiles, List<Tuple<String, Boolean>> partitions, List<String> busConnectors)
            {
                this._signals = signals;
                this._triggers = triggers;
                this._methods = methods;
                this._projParams = projParams;
                this._stations = stations;
                this._daqLists = daqLists;
                this._datasets = datasets;
                this._dataFiles = dataFiles;
                this._partitions = partitions;
                this._busConnectors = busConnectors;
            }

            /// <summary>
            /// all BASE channels/signals with their name/alias. Item1 = Name, Item2 = Alias, Item3 = flag, if signal was active
            /// </summary>
            public List<Tuple<String, String, Boolean>> Signals => this._signals;

            /// <summary>
            /// all triggers with their name (/alias). Item1 = Name, Item2 = flag, if trigger was active 
            /// </summary>
            public List<Tuple<String, Boolean>> Triggers => this._triggers;

            /// <summary>
            /// all methods (name only). Item1 = Name, Item2 = flag, if method was active, Item3 = flag, if method was RingbufferMethod (this means method name can also be used standalone for functions datasets/snapshots/snapshotfiles/snapshotsize)
            /// </summary>
            public List<Tuple<String, Boolean, Boolean>> Methods => this._methods;

            /// <summary>
            /// all projectParameter names and their corresponding values
            /// </summary>
            public Dictionary<String, String> ProjParams => this._projParams;

            /// <summary>
            /// all station names and their flag, if active. Item1 = Name, Item2 = Flag (active)
            /// </summary>
            public List<Tuple<String, Boolean>> Stations => this._stations;

            /// <summary>
            /// all daqLists in all stations (combined station-daqList names). Item1 = DaqListName, Item2 = StationName, Item3 = flag, if daqList is active
            /// </summary>
            public List<Tuple<String, String, Boolean>> DaqLists => this._daqLists;

            /// <summary>
            /// all datasets (alias). Item1 = Alias, Item2 = flag, if dataset is active
            /// </summary>
            public List<Tuple<String, Boolean>> Datasets => this._datasets;

            /// <summary>
            /// all datafiles (name w/o ext). Item1 = Name, Item2 = active, Item3 = isRingbufferMethod
            /// </summary>
            public List<Tuple<String, Boolean, Boolean>> DataFiles => this._dataFiles;

            /// <summary>
            /// all partitions. Item1 = Name, Item2 = flag, if partition is currently valid (e.g. exists currently)
            /// </summary>
            public List<Tuple<String, Boolean>> Partitions => this._partitions;

            /// <summary>
            /// all busConnector names
            /// </summary>
            public List<String> BusConnectors => this._busConnectors;
        }

        /// <summary>
        /// Base of every element of this syntax. It adds query methods (group, bracket statement,
        /// text, HTML, project-parameter key, text function, parameter function) that all answer
        /// false here; only the element kinds that have the property override them, so parser and
        /// validator can ask any element without type checks.
        /// </summary>
        public class ScriptExpressionElement : ElementBase
        {
            #region Construction

            /// <summary>
            /// Chained implicitly by ScriptExpressionElementGroup, whose text and CTC come from its
            /// children rather than from strings of its own.
            /// </summary>
            public ScriptExpressionElement()
            {

            }
            /// <summary>
            /// The first string is the CTC form, the second the IPE keyword, as in OperatorModulo
            /// ("%", "MOD"); operands and several operators pass null as the second.
            /// </summary>
            protected ScriptExpressionElement(String ctcString, String ipeString = null)
                : base(ctcString, ipeString)
            {

            }

            #endregion
            #region properties

            public virtual Boolean IsElementGroup()
            {
                // Overridden to true by ScriptExpressionElementGroup, which also makes
                // BracketStatement answer true.
                return false;
            }

            public virtual Boolean IsBracketStatement()
            {
                // Only BracketStatement answers true, so a plain group of the same children
                // answers false.
                return false;
            }

            public virtual Boolean IsText()
            {
                // True for OperandText, the quoted argument read after "TEXT(", and for a group
                // whose single child is one.
                return false;
            }

            public virtual Boolean IsHtml()
            {
                // Decided by OperandText with a tag pattern; ConvertToCTC uses it to set
                // ContainsHTML.
                return false;
            }

            /// <summary>
            /// is true, if Text contains project parameter parameterKey
            /// </summary>
            public virtual Boolean IsProjectParameterKey()
            {
                // Overridden by OperandProjectParameterKey; ValidateFunctionStatement looks up
                // ProjParams only for arguments answering true.
                return false;
            }

            /// <summary>
            /// function to insert text as result
            /// </summary>
            public virtual Boolean IsTextFunction()
            {
                // Only FunctionText answers true; ParseNextElement then switches the quoted
                // operand after its "(" to multiline parsing.
                return false;
            }

            /// <summary>
            /// function to insert projectParameter value as result
            /// </summary>
            public virtual Boolean IsProjectParameterFunction()
            {
                // Only FunctionParameterValue answers true; ParseNextElement then makes the quoted
                // operand after its "(" an OperandProjectParameterKey.
                return false;
            }

            #endregion

            #region public methods
            /// <summary>
            /// returns child element with index
            /// </summary>
            public new ScriptExpressionElement GetChildElement(Int32 index)
            {
                // Hides the base method and casts with "as", so a child that is not a
                // ScriptExpressionElement comes back as null rather than throwing.
                return base.GetChildElement(index) as ScriptExpressionElement;
            }
            #endregion
        }

        /// <summary>
        /// A sequence of elements handled as one; most of its queries delegate to the child when
        /// there is exactly one, so a one-element group behaves like that element.
        /// </summary>
        public class ScriptExpressionElementGroup : ScriptExpressionElement
        {
            #region Construction
            /// <summary>
            /// The passed list instance becomes the child list. With wrapInBrackets the new bracket
            /// elements are inserted into that same list, so the caller's list changes too: [a, +,
            /// b] becomes [(, a, +, b, )].
            /// </summary>
            protected ScriptExpressionElementGroup(List<ElementBase> elements, Boolean wrapInBrackets)
            {
                this._childElements = elements;

                if (wrapInBrackets)
                {
                    this._childElements.Insert(0, new OperatorBracketOpen());
                    this._childElements.Add(new OperatorBracketClose());
                }
            }

            /// <summary>
            /// Public form without added brackets, used by CreateElementGroup for plain groups.
            /// </summary>
            public ScriptExpressionElementGroup(List<ElementBase> elements)
                : this(elements, false)
            {
            }
            #endregion

            #region properties
            public override Boolean IsElementGroup()
            {
                // Also inherited by BracketStatement, so bracketed groups count as groups.
                return true;
            }

            public override Boolean IsOperand()
            {
                // [x] is an operand when x is; [a, +, b] is not, even though each part may be.
                return this.GetChildElementCount() == 1 && this.GetChildElement(0).IsOperand();
            }

            public override Boolean IsWrappedOperand()
            {
                // Only a single wrapped child makes the group a wrapped operand, which
                // ValidateFunctionStatement requires of typed arguments.
                return this.GetChildElementCount() == 1 && this.GetChildElement(0).IsWrappedOperand();
            }

            public override Boolean IsText()
            {
                // A group with more than one child is never text, even if all children are.
                return this.GetChildElementCount() == 1 && this.GetChildElement(0).IsText();
            }

            public override Boolean IsHtml()
            {
                // Mirrors IsText: only a single HTML text child counts.
                return this.GetChildElementCount() == 1 && this.GetChildElement(0).IsHtml();
            }

            public override Boolean IsProjectParameterKey()
            {
                // Lets a key operand that has been put into a one-element group still be found by
                // ValidateFunctionStatement.
                return this.GetChildElementCount() == 1 && this.GetChildElement(0).IsProjectParameterKey();
            }

            public override Boolean IsFunction()
            {
                // [SIN, (, x, )] is a function; [SIN] with one child is not, since a keyword alone
                // has no arguments yet.
                return this.GetChildElementCount() > 2 && this.GetChildElement(0).IsFunction(); // count 3: function - bracketopen - parameter(s) - bracketclose
            }

            public override Boolean IsTextFunction()
            {
                // True only for a group that starts with TEXT and holds its bracketed argument.
                return this.GetChildElementCount() > 2 && this.GetChildElement(0).IsTextFunction(); // count 3: function - bracketopen - parameter(s) - bracketclose
            }

            public override Boolean IsProjectParameterFunction()
            {
                // True only for a group that starts with PARAMETER_VALUE and holds its bracketed
                // argument.
                return this.GetChildElementCount() > 2 && this.GetChildElement(0).IsProjectParameterFunction(); // count 3: function - bracketopen - parameter(s) - bracketclose
            }

            public override Boolean IsFunctionWithVariableArgumentCount()
            {
                // True for groups headed by CRC8_SUM, TO_HEX_FULL or TO_ASCII with their
                // arguments.
                return this.GetChildElementCount() > 2 && this.GetChildElement(0).IsFunctionWithVariableArgumentCount(); // count 3: function - bracketopen - parameter(s) - bracketclose
            }

            public override String Text
            {
                get
                {
                    // Children's texts are joined with nothing between them, so any spacing comes
                    // from the children themselves.
                    var value = String.Empty;
                    foreach (var element in this._childElements)
                    {
                        value += element.Text;
                    }
                    return value;
                }
            }
            #endregion

            #region public methods
            public override String GetWrappedOperandName()
            {
                // A single child answers for itself (a key operand gives its CTC text); a longer
                // group falls back to its joined Text.
                return this.GetChildElementCount() == 1 ? this.GetChildElement(0).GetWrappedOperandName() : this.Text;
            }

            /// <summary>
            /// sets element's text, if IsOperand()
            /// </summary>
            public override void SetElementText(String ctcString = null, String ipeString = null)
            {
                // A group with more than one child ignores the call, as there is no single element
                // whose text could be replaced.
                if (this.GetChildElementCount() == 1)
                {
                    this.GetChildElement(0).SetElementText(ctcString, ipeString);
                }
            }

            /// <summary>
            /// returns CTC syntax expression of given element
            /// </summary>
            public override String ConvertToCTC()
            {
                // Builds the CTC by joining each child's own conversion, so nested groups recurse
                // and math operators bring their surrounding spaces.
                var value = String.Empty;
                foreach (var element in this._childElements)
                {
                    value += element.ConvertToCTC();
                }
                return value;
            }
            #endregion
        }

        /// <summary>
        /// A group whose children are enclosed in new bracket elements at construction;
        /// CreateElementGroup picks it when wrapInBrackets is true.
        /// </summary>
        public class BracketStatement : ScriptExpressionElementGroup
        {
            #region Construction
            public BracketStatement(List<ElementBase> elements)
                : base(elements, true)
            {

            }
            #endregion

            #region properties
            public override Boolean IsBracketStatement()
            {
                return true;
            }
            #endregion
        }

        #region operator Elements
        /// <summary>
        /// The "(" element; it has no IPE form of its own and is written as "(" in CTC.
        /// </summary>
        public class OperatorBracketOpen : ScriptExpressionElement
        {
            #region Construction
            public OperatorBracketOpen() : base("(", null)
            {

            }
            #endregion
            #region properties

            public override Boolean IsBracketOpen()
            {
                return true;
            }

            public override Boolean CanFollow(ElementBase previousElement)
            {
                // An expression may open with a bracket.
                if (previousElement == null)
                {
                    return true;
                }
                // A bracket may follow anything but an operand: "SIN(" and "1 + (" pass, "1 (" or
                // a quoted name followed by "(" fail.
                if (previousElement.IsOperand())
                {
                    return false;
                }

                return true;
            }
            #endregion
        }

        /// <summary>
        /// The ")" element; ConvertToCTC only accepts expressions with as many of these as "(".
        /// </summary>
        public class OperatorBracketClose : ScriptExpressionElement
        {
            #region Construction
            public OperatorBracketClose() : base(")", null)
            {

            }
            #endregion
            #region properties

            public override Boolean IsBracketClose()
            {
                return true;
            }

            public override Boolean CanFollow(ElementBase previousElement)
            {
                // The rules reject a ")" at the start, after an operator, after ";" and after a
                // bare function keyword: "(1 +)" and "SIN)" fail. "()" passes, because "(" is not
                // among the rejected predecessors.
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
            #endregion
        }

        /// <summary>
        /// Argument separator of function calls.
        /// </summary>
        public class OperatorArgumentSeparator : ScriptExpressionElement
        {
            #region Construction
            /// <summary>
            /// IPE ";" corresponds to CTC ",".
            /// </summary>
            public OperatorArgumentSeparator() : base(",", ";")
            {

            }
            #endregion
            #region properties

            public override Boolean IsArgumentSeparator()
            {
                return true;
            }

            public override Boolean CanFollow(ElementBase previousElement)
            {
                // A separator needs an argument before it: it is rejected at the start, after an
                // operator, after another ";" and right after "(", so "POW(;2)" and "POW(2;;3)"
                // fail.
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
            #endregion
        }

        /// <summary>
        /// Common base of the binary operators listed in ScriptExpressionOperatorTypes; each
        /// subclass only supplies its CTC symbol and, where it differs, its IPE keyword.
        /// </summary>
        public class OperatorMath : ScriptExpressionElement
        {
            #region Construction
            protected OperatorMath(String ctcString, String ipeString = null)
                : base(ctcString, ipeString)
            {

            }
            #endregion
            #region properties

            public override Boolean IsMathOperator()
            {
                return true;
            }
            #endregion
            #region public methods

            public override String ConvertToCTC()
            {
                // Pads the CTC symbol with one space on each side, so IPE "a MOD b" is written
                // with " % " between the operands.
                return String.Format(" {0} ", this._ctc);
            }

            public override Boolean CanFollow(ElementBase previousElement)
            {
                // No operator may start the expression, "-" included, so "-SIN(x)" at the very
                // start is rejected while "(-SIN(x))" passes; a number such as "-1" is read as a
                // number before operators are tried and never reaches this rule.
                if (previousElement == null)
                {
                    return false;
                }
                // Two operators may never stand next to each other: "1 + * 2" fails at "*".
                if (previousElement.IsMathOperator())
                {
                    return false;
                }
                // Only subtraction may follow "(" or ";", so it can act as a sign inside brackets
                // and arguments, as in "POW(2;-SIN(x))".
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
            #endregion
        }

        public class OperatorAdd : OperatorMath
        {
            #region Construction
            public OperatorAdd() : base("+", null)
            {
            }
            #endregion
        }

        public class OperatorSubtract : OperatorMath
        {
            #region Construction
            public OperatorSubtract() : base("-", null)
            {
            }
            #endregion
        }

        public class OperatorMultiply : OperatorMath
        {
            #region Construction
            public OperatorMultiply() : base("*", null)
            {
            }
            #endregion
        }

        public class OperatorDivide : OperatorMath
        {
            #region Construction
            public OperatorDivide() : base("/", null)
            {
            }
            #endregion
        }

        public class OperatorModulo : OperatorMath
        {
            #region Construction
            /// <summary>
            /// IPE "MOD" is written as "%".
            /// </summary>
            public OperatorModulo() : base("%", "MOD")
            {
            }
            #endregion
        }

        public class OperatorEqual : OperatorMath
        {
            #region Construction
            /// <summary>
            /// IPE "=" is written as "==", so a single "=" is always a comparison.
            /// </summary>
            public OperatorEqual() : base("==", "=")
            {
            }
            #endregion
        }

        public class OperatorNotEqual : OperatorMath
        {
            #region Construction
            /// <summary>
            /// IPE "&lt;&gt;" is written as "!=".
            /// </summary>
            public OperatorNotEqual() : base("!=", "<>")
            {
            }
            #endregion
        }

        public class OperatorLessOrEqual : OperatorMath
        {
            #region Construction
            /// <summary>
            /// Same symbol in both forms; listed after "&lt;&gt;" in the keyword table so that
            /// "&lt;&gt;" is not split.
            /// </summary>
            public OperatorLessOrEqual() : base("<=", null)
            {
            }
            #endregion
        }

        public class OperatorLess : OperatorMath
        {
            #region Construction
            public OperatorLess() : base("<", null)
            {
            }
            #endregion
        }

        public class OperatorGreaterOrEqual : OperatorMath
        {
            #region Construction
            public OperatorGreaterOrEqual() : base(">=", null)
            {
            }
            #endregion
        }

        public class OperatorGreater : OperatorMath
        {
            #region Construction
            public OperatorGreater() : base(">", null)
            {
            }
            #endregion
        }

        public class OperatorAnd : OperatorMath
        {
            #region Construction
            /// <summary>
            /// IPE "AND" is written as "&amp;&amp;".
            /// </summary>
            public OperatorAnd() : base("&&", "AND")
            {
            }
            #endregion
        }

        public class OperatorAndB : OperatorMath
        {
            #region Construction
            /// <summary>
            /// IPE "ANDB" is written as "&amp;"; listed before "AND" in the keyword table.
            /// </summary>
            public OperatorAndB() : base("&", "ANDB")
            {
            }
            #endregion
        }

        public class OperatorOr : OperatorMath
        {
            #region Construction
            /// <summary>
            /// IPE "OR" is written as "||".
            /// </summary>
            public OperatorOr() : base("||", "OR")
            {
            }
            #endregion
        }

        public class OperatorOrB : OperatorMath
        {
            #region Construction
            /// <summary>
            /// IPE "ORB" is written as "|"; listed before "OR" in the keyword table.
            /// </summary>
            public OperatorOrB() : base("|", "ORB")
            {
            }
            #endregion
        }

        public class OperatorXor : OperatorMath
        {
            #region Construction
            /// <summary>
            /// Passes "XOR" as the CTC form with no separate IPE form.
            /// </summary>
            public OperatorXor() : base("XOR", null)
            {
            }
            #endregion
        }

        public class OperatorXorB : OperatorMath
        {
            #region Construction
            /// <summary>
            /// IPE "XORB" is written as "^"; listed before "XOR" in the keyword table.
            /// </summary>
            public OperatorXorB() : base("^", "XORB")
            {
            }
            #endregion
        }
        #endregion

        #region function elements
        /// <summary>
        /// Base of every keyword function. By default a function takes one argument whose type and
        /// wrapping are the enums' default values; subclasses override GetArgumentTypes and
        /// GetArgumentWrapping to change how many arguments there are and of which kind. The array
        /// length is the argument count.
        /// </summary>
        public class FunctionBase : ScriptExpressionElement
        {
            #region Construction
            protected FunctionBase(String ctcString, String ipeString) : base(ctcString, ipeString)
            {

            }
            #endregion
            #region properties

            public override Boolean IsFunction()
            {
                return true;
            }
            #endregion
            #region public methods

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                // A new one-element array holds default(FunctionArgumentType), the entry used by
                // all functions that do not override this.
                return new FunctionArgumentType[1];
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                // One default wrapping entry, to match the single argument type.
                return new FunctionArgumentWrapping[1];
            }

            public override Boolean CanFollow(ElementBase previousElement)
            {
                // A function may start the expression.
                if (previousElement == null)
                {
                    return true;
                }
                // A function may follow an operator, "(" or ";", but neither ")" nor an operand:
                // "(a) SIN(x)" and "1 SIN(x)" fail.
                if (previousElement.IsBracketClose())
                {
                    return false;
                }
                if (previousElement.IsOperand())
                {
                    return false;
                }
                return true;
            }
            #endregion
        }

        #region signal based Functions
        /// <summary>
        /// Functions that read one property of a signal. The single argument must be a quoted name
        /// found in Signals, by Item1 or else Item2; the {0} in each subclass's CTC template stands
        /// for that argument.
        /// </summary>
        public class FunctionSignalProperty : FunctionBase
        {
            #region Construction
            protected FunctionSignalProperty(String ctcString, String ipeString)
                : base(ctcString, ipeString)
            {
            }
            #endregion
            #region public methods
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Signal };
            }
            #endregion
        }

        public class FunctionSignalValue : FunctionSignalProperty
        {
            #region Construction
            /// <summary>
            /// SIGNAL_VALUE maps to the template "{0}.value".
            /// </summary>
            public FunctionSignalValue()
                : base("{0}.value", "SIGNAL_VALUE")
            {
            }
            #endregion
        }

        public class FunctionSignalValueString : FunctionSignalProperty
        {
            #region Construction
            /// <summary>
            /// Listed before SIGNAL_VALUE in the keyword table; otherwise "SIGNAL_VALUE_STRING"
            /// would be read as SIGNAL_VALUE followed by an unreadable "_STRING".
            /// </summary>
            public FunctionSignalValueString()
                : base("{0}.stringvalue", "SIGNAL_VALUE_STRING")
            {
            }
            #endregion
        }

        public class FunctionSignalUnit : FunctionSignalProperty
        {
            #region Construction
            public FunctionSignalUnit()
                : base("{0}.unit", "SIGNAL_UNIT")
            {
            }
            #endregion
        }

        public class FunctionSignalRaw : FunctionSignalProperty
        {
            #region Construction
            public FunctionSignalRaw()
                : base("{0}.raw", "SIGNAL_RAW")
            {
            }
            #endregion
        }

        public class FunctionSignalName : FunctionSignalProperty
        {
            #region Construction
            public FunctionSignalName()
                : base("{0}.name", "SIGNAL_NAME")
            {
            }
            #endregion
        }

        public class FunctionSignalDescription : FunctionSignalProperty
        {
            #region Construction
            public FunctionSignalDescription()
                : base("{0}.desc", "SIGNAL_DESCRIPTION")
            {
            }
            #endregion
        }

        public class FunctionSignalScale : FunctionSignalProperty
        {
            #region Construction
            public FunctionSignalScale()
                : base("{0}.scale", "SIGNAL_SCALE")
            {
            }
            #endregion
        }

        public class FunctionSignalOffset : FunctionSignalProperty
        {
            #region Construction
            public FunctionSignalOffset()
                : base("{0}.offset", "SIGNAL_OFFSET")
            {
            }
            #endregion
        }
        #endregion
        #region trigger based Functions
        /// <summary>
        /// Functions that read one property of a trigger; the single argument must be a quoted name
        /// found in Triggers.
        /// </summary>
        public class FunctionTriggerProperty : FunctionBase
        {
            #region Construction
            protected FunctionTriggerProperty(String ctcString, String ipeString)
                : base(ctcString, ipeString)
            {
            }
            #endregion
            #region public methods
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Trigger };
            }
            #endregion
        }

        public class FunctionTriggerState : FunctionTriggerProperty
        {
            #region Construction
            /// <summary>
            /// The template is only "{0}", so the state is written as the trigger argument itself,
            /// with no property suffix.
            /// </summary>
            public FunctionTriggerState()
                : base("{0}", "TRIGGER_STATE")
            {
            }
            #endregion
        }

        public class FunctionTriggerLevel : FunctionTriggerProperty
        {
            #region Construction
            public FunctionTriggerLevel()
                : base("{0}.level", "TRIGGER_LEVEL")
            {
            }
            #endregion
        }

        public class FunctionTriggerPretime : FunctionTriggerProperty
        {
            #region Construction
            public FunctionTriggerPretime()
                : base("{0}.pre", "TRIGGER_PRETIME")
            {
            }
            #endregion
        }

        public class FunctionTriggerPosttime : FunctionTriggerProperty
        {
            #region Construction
            public FunctionTriggerPosttime()
                : base("{0}.post", "TRIGGER_POSTTIME")
            {
            }
            #endregion
        }

        public class FunctionTriggerCount : FunctionTriggerProperty
        {
            #region Construction
            public FunctionTriggerCount()
                : base("{0}.count", "TRIGGER_COUNT")
            {
            }
            #endregion
        }
        #endregion
        #region method based Functions

        /// <summary>
        /// Functions that read one property of a method; the argument is looked up in Methods and,
        /// when no method has that name, in DataFiles.
        /// </summary>
        public class FunctionMethodProperty : FunctionBase
        {
            #region Construction
            protected FunctionMethodProperty(String ctcString, String ipeString)
                : base(ctcString, ipeString)
            {
            }
            #endregion
            #region public methods
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Method };
            }
            #endregion
        }

        /// <summary>
        /// Narrows the argument type to RingbufferMethod, so ValidateFunctionStatement only accepts
        /// entries whose Item3 flag is set. A found method without that flag ends in InvalidOperand
        /// rather than an inactive error.
        /// </summary>
        public class FunctionRingbufferMethodFunction : FunctionMethodProperty
        {
            #region Construction
            protected FunctionRingbufferMethodFunction(String ctcString, String ipeString)
                : base(ctcString, ipeString)
            {
            }
            #endregion
            #region public methods
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.RingbufferMethod };
            }
            #endregion
        }

        public class FunctionMethodState : FunctionMethodProperty
        {
            #region Construction
            /// <summary>
            /// Like TRIGGER_STATE, the template is just "{0}", so the method argument is written
            /// with no suffix.
            /// </summary>
            public FunctionMethodState()
                : base("{0}", "METHOD_STATE")
            {
            }
            #endregion
        }

        public class FunctionMethodPretime : FunctionMethodProperty
        {
            #region Construction
            public FunctionMethodPretime()
                : base("{0}.pre", "METHOD_PRETIME")
            {
            }
            #endregion
        }

        public class FunctionMethodPosttime : FunctionMethodProperty
        {
            #region Construction
            public FunctionMethodPosttime()
                : base("{0}.post", "METHOD_POSTTIME")
            {
            }
            #endregion
        }

        public class FunctionMethodDatafiles : FunctionMethodProperty
        {
            #region Construction
            public FunctionMethodDatafiles()
                : base("{0}.datafiles", "METHOD_DATAFILES")
            {
            }
            #endregion
        }

        public class FunctionMethodDatasize : FunctionMethodProperty
        {
            #region Construction
            public FunctionMethodDatasize()
                : base("{0}.datasize", "METHOD_DATASIZE")
            {
            }
            #endregion
        }

        /// <summary>
        /// METHOD_SNAPSHOTS, METHOD_SNAPSHOTFILES and METHOD_SNAPSHOTSIZE are the three ring buffer
        /// method functions; in the keyword table METHOD_SNAPSHOTFILES and METHOD_SNAPSHOTSIZE come
        /// before METHOD_SNAPSHOTS, which is a prefix of both.
        /// </summary>
        public class FunctionMethodSnapshots : FunctionRingbufferMethodFunction
        {
            #region Construction
            public FunctionMethodSnapshots()
                : base("{0}.snapshots", "METHOD_SNAPSHOTS")
            {
            }
            #endregion
        }

        public class FunctionMethodSnapshotfiles : FunctionRingbufferMethodFunction
        {
            #region Construction
            public FunctionMethodSnapshotfiles()
                : base("{0}.snapshotfiles", "METHOD_SNAPSHOTFILES")
            {
            }
            #endregion
        }

        public class FunctionMethodSnapshotsize : FunctionRingbufferMethodFunction
        {
            #region Construction
            public FunctionMethodSnapshotsize()
                : base("{0}.snapshotsize", "METHOD_SNAPSHOTSIZE")
            {
            }
            #endregion
        }
        #endregion
        #region station based Functions

        /// <summary>
        /// Functions that read one property of a station; the single argument must be a quoted name
        /// found in Stations.
        /// </summary>
        public class FunctionStationProperty : FunctionBase
        {
            #region Construction
            protected FunctionStationProperty(String ctcString, String ipeString)
                : base(ctcString, ipeString)
            {
            }
            #endregion
            #region public methods
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Station };
            }
            #endregion
        }

        public class FunctionStationConnected : FunctionStationProperty
        {
            #region Construction
            public FunctionStationConnected()
                : base("{0}.connected", "STATION_CONNECTED")
            {
            }
            #endregion
        }

        public class FunctionStationVersioncheckResult : FunctionStationProperty
        {
            #region Construction
            public FunctionStationVersioncheckResult()
                : base("{0}.versioncheck_result", "STATION_VERSIONCHECK_RESULT")
            {
            }
            #endregion
        }

        public class FunctionStationVersioncheckVersion : FunctionStationProperty
        {
            #region Construction
            public FunctionStationVersioncheckVersion()
                : base("{0}.versioncheck_version", "STATION_VERSIONCHECK_VERSION")
            {
            }
            #endregion
        }
        #endregion
        #region daq based Functions

        /// <summary>
        /// Functions on one DAQ list of one station. The two arguments come in this order: the
        /// station, checked against DaqLists Item2, then the DAQ list, checked as the pair (list,
        /// station); the template places them as {0} and {1}.
        /// </summary>
        public class FunctionDaqProperty : FunctionBase
        {
            #region Construction
            protected FunctionDaqProperty(String ctcString, String ipeString)
                : base(ctcString, ipeString)
            {
            }
            #endregion
            #region public methods
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.DaqListStation, FunctionArgumentType.DaqList };
            }
            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                // Two default wrapping entries, matching the two argument types.
                return new FunctionArgumentWrapping[2];
            }
            #endregion
        }

        public class FunctionDaqConfigured : FunctionDaqProperty
        {
            #region Construction
            public FunctionDaqConfigured()
                : base("{0}.{1}.configured", "DAQ_CONFIGURED")
            {
            }
            #endregion
        }

        public class FunctionDaqStarted : FunctionDaqProperty
        {
            #region Construction
            public FunctionDaqStarted()
                : base("{0}.{1}.started", "DAQ_STARTED")
            {
            }
            #endregion
        }
        #endregion

        #region partition based Functions
        /// <summary>
        /// Functions that read one property of a partition; the single argument must be a quoted
        /// name found in Partitions.
        /// </summary>
        public class FunctionPartitionProperty : FunctionBase
        {
            #region Construction
            protected FunctionPartitionProperty(String ctcString, String ipeString) : base(ctcString, ipeString)
            {
            }
            #endregion
            #region public methods
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Partition };
            }
            #endregion
        }

        public class FunctionPartitionTotal : FunctionPartitionProperty
        {
            #region Construction
            public FunctionPartitionTotal()
                : base("{0}.total", "PARTITION_TOTAL")
            {
            }
            #endregion
        }

        public class FunctionPartitionUsedMb : FunctionPartitionProperty
        {
            #region Construction
            public FunctionPartitionUsedMb()
                : base("{0}.used_mb", "PARTITION_USED_MB")
            {
            }
            #endregion
        }

        public class FunctionPartitionUsedPercent : FunctionPartitionProperty
        {
            #region Construction
            /// <summary>
            /// PARTITION_USED_PERCENT maps to ".used", while PARTITION_USED_MB maps to ".used_mb".
            /// </summary>
            public FunctionPartitionUsedPercent()
                : base("{0}.used", "PARTITION_USED_PERCENT")
            {
            }
            #endregion
        }
        #endregion

        #region dataset based Functions
        /// <summary>
        /// Functions that read one property of a dataset; the single argument must be a quoted
        /// alias found in Datasets.
        /// </summary>
        public class FunctionDatasetProperty : FunctionBase
        {
            #region Construction
            protected FunctionDatasetProperty(String ctcString, String ipeString)
                : base(ctcString, ipeString)
            {
            }
            #endregion
            #region public methods
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Dataset };
            }
            #endregion
        }

        public class FunctionDatasetSize : FunctionDatasetProperty
        {
            #region Construction
            public FunctionDatasetSize()
                : base("{0}.size", "DATASET_SIZE")
            {
            }
            #endregion
        }
        #endregion
        #region generic Functions

        /// <summary>
        /// TEXT takes one argument of the default type with quotation wrapping. The quoted text
        /// right after "TEXT(" is read in multiline mode as an OperandText, and its tag check sets
        /// ContainsHTML.
        /// </summary>
        public class FunctionText : FunctionBase
        {
            #region Construction
            public FunctionText() : base("{0}", "TEXT")
            {
            }
            #endregion
            #region public methods
            public override Boolean IsTextFunction()
            {
                return true;
            }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new FunctionArgumentType[1];
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new FunctionArgumentWrapping[] { FunctionArgumentWrapping.Quotation };
            }
            #endregion
        }

        /// <summary>
        /// PARAMETER_VALUE takes one quoted project-parameter key. When ProjParams is given,
        /// ValidateFunctionStatement looks the key up and passes its value to the argument's
        /// SetElementText; an unknown key gives InvalidParameterKey.
        /// </summary>
        public class FunctionParameterValue : FunctionBase
        {
            #region Construction
            public FunctionParameterValue() : base("{0}", "PARAMETER_VALUE")
            {
            }
            #endregion
            #region public methods
            public override Boolean IsProjectParameterFunction()
            {
                return true;
            }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.ProjectParameterKey };
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new FunctionArgumentWrapping[] { FunctionArgumentWrapping.Quotation };
            }
            #endregion
        }

        /// <summary>
        /// Like FunctionDatasetProperty it expects a quoted Dataset argument, but adds quotation
        /// wrapping; its subclasses place {0} as the second argument of specialtagvalue.
        /// </summary>
        public class FunctionDataset : FunctionBase
        {
            #region Construction
            protected FunctionDataset(String ctcString, String ipeString) : base(ctcString, ipeString)
            {
            }
            #endregion
            #region public methods
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Dataset };
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new FunctionArgumentWrapping[] { FunctionArgumentWrapping.Quotation };
            }
            #endregion
        }

        public class FunctionDatasetGlobalId : FunctionDataset
        {
            #region Construction
            public FunctionDatasetGlobalId() : base("specialtagvalue(\"datasetglobalid\",{0})", "DATASET_ID_GLOBAL")
            {

            }
            #endregion
        }

        public class FunctionDatasetLocalId : FunctionDataset
        {
            #region Construction
            public FunctionDatasetLocalId() : base("specialtagvalue(\"datasetlocalid\",{0})", "DATASET_ID_LOCAL")
            {

            }
            #endregion
        }

        /// <summary>
        /// Takes two arguments. The first is of type Any, so ValidateFunctionStatement skips it
        /// completely and it need not be quoted; the second must be a quoted name found in
        /// BusConnectors.
        /// </summary>
        public class FunctionBusAlias : FunctionBase
        {
            #region Construction
            protected FunctionBusAlias(String ctcString, String ipeString) : base(ctcString, ipeString)
            {
            }
            #endregion
            #region public methods
            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return new[] { FunctionArgumentType.Any, FunctionArgumentType.BusAlias };
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new FunctionArgumentWrapping[2];
            }
            #endregion
        }

        public class FunctionCheckBus2 : FunctionBusAlias
        {
            #region Construction
            /// <summary>
            /// Registered in the keyword table under CHECK_BUS.
            /// </summary>
            public FunctionCheckBus2() : base("check_bus({0},{1})", "CHECK_BUS")
            {

            }
            #endregion
        }

        #region math Functions
        /// <summary>
        /// The one-argument math functions keep the base setup: one argument of the default type,
        /// and a CTC template of the form name({0}). In the keyword table the hyperbolic forms
        /// (COSH, SINH, TANH) come before COS, SIN and TAN, which are their prefixes.
        /// </summary>
        public class FunctionCos : FunctionBase
        {
            public FunctionCos() : base("cos({0})", "COS")
            {
            }
        }

        public class FunctionSin : FunctionBase
        {
            public FunctionSin() : base("sin({0})", "SIN")
            {
            }
        }

        public class FunctionTan : FunctionBase
        {
            public FunctionTan() : base("tan({0})", "TAN")
            {
            }
        }

        public class FunctionACos : FunctionBase
        {
            public FunctionACos() : base("acos({0})", "ACOS")
            {
            }
        }

        public class FunctionASin : FunctionBase
        {
            public FunctionASin() : base("asin({0})", "ASIN")
            {
            }
        }

        public class FunctionATan : FunctionBase
        {
            public FunctionATan() : base("atan({0})", "ATAN")
            {
            }
        }

        public class FunctionCosH : FunctionBase
        {
            public FunctionCosH() : base("cosh({0})", "COSH")
            {
            }
        }

        public class FunctionSinH : FunctionBase
        {
            public FunctionSinH() : base("sinh({0})", "SINH")
            {
            }
        }

        public class FunctionTanH : FunctionBase
        {
            public FunctionTanH() : base("tanh({0})", "TANH")
            {
            }
        }

        public class FunctionExp : FunctionBase
        {
            public FunctionExp() : base("exp({0})", "EXP")
            {
            }
        }

        public class FunctionLog : FunctionBase
        {
            public FunctionLog() : base("log({0})", "LOG")
            {
            }
        }

        public class FunctionLn : FunctionBase
        {
            public FunctionLn() : base("ln({0})", "LN")
            {
            }
        }

        /// <summary>
        /// POW is the only math function with two arguments; they fill {0} and {1} of
        /// "pow({0},{1})".
        /// </summary>
        public class FunctionPow2 : FunctionBase
        {
            public FunctionPow2() : base("pow({0},{1})", "POW")
            {
            }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                // Two default entries make the argument count two.
                return new FunctionArgumentType[2];
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new FunctionArgumentWrapping[2];
            }
        }

        public class FunctionSqrt : FunctionBase
        {
            public FunctionSqrt() : base("sqrt({0})", "SQRT")
            {
            }
        }

        public class FunctionCeil : FunctionBase
        {
            public FunctionCeil() : base("ceil({0})", "CEIL")
            {
            }
        }

        public class FunctionFloor : FunctionBase
        {
            public FunctionFloor() : base("floor({0})", "FLOOR")
            {
            }
        }

        public class FunctionAbs : FunctionBase
        {
            public FunctionAbs() : base("abs({0})", "ABS")
            {
            }
        }

        /// <summary>
        /// Takes a variable number of arguments within the bounds below. ParseNextElement raises
        /// this element's VariableArgumentCount as it reads separators inside its brackets. The
        /// argument arrays come from the inherited GetVariableArgumentTypes and
        /// GetVariableArgumentWrapping.
        /// </summary>
        public class FunctionCrc8Sum : FunctionBase
        {
            public FunctionCrc8Sum() : base("crc8_calc({0})", "CRC8_SUM")
            {
            }

            public override Boolean IsFunctionWithVariableArgumentCount()
            {
                return true;
            }

            public override Int32 GetVariableArgumentCountMin()
            {
                // With minimum 2 and maximum 255: for CRC8_SUM("a";"b";"c"), the first ";" gives
                // 1, below the minimum, and the second gives 2, where 2 <= 2 < 255 raises the
                // count.
                return 2;
            }

            public override Int32 GetVariableArgumentCountMax()
            {
                return 255;
            }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return this.GetVariableArgumentTypes();
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return this.GetVariableArgumentWrapping();
            }
        }

        public class FunctionNotB : FunctionBase
        {
            /// <summary>
            /// The template "~{0}" puts a tilde directly before the argument, with no brackets.
            /// </summary>
            public FunctionNotB() : base("~{0}", "NOTB")
            {
            }
        }
        #endregion

        #region conversion Functions
        public class FunctionToChar : FunctionBase
        {
            public FunctionToChar()
                : base("toChar({0})", "TO_CHAR")
            {
            }
        }

        public class FunctionToHex : FunctionBase
        {
            public FunctionToHex()
                : base("toHex({0})", "TO_HEX")
            {
            }
        }

        /// <summary>
        /// Listed before TO_HEX in the keyword table, which is its prefix. It takes one or two
        /// arguments.
        /// </summary>
        public class FunctionToHexFull : FunctionBase
        {
            public FunctionToHexFull()
                : base("toHexFull({0})", "TO_HEX_FULL")
            {
            }

            public override Boolean IsFunctionWithVariableArgumentCount()
            {
                return true;
            }

            public override Int32 GetVariableArgumentCountMin()
            {
                // For TO_HEX_FULL("a";"b") the single ";" gives 1 <= 1 < 2, so the count is raised
                // once; the ";" before a third argument gives 2, which fails "< 2".
                return 1;
            }

            public override Int32 GetVariableArgumentCountMax()
            {
                return 2;
            }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return this.GetVariableArgumentTypes();
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return this.GetVariableArgumentWrapping();
            }
        }

        /// <summary>
        /// Takes two or three arguments; "TO_ASCII(;)" is its editor template.
        /// </summary>
        public class FunctionToAscii : FunctionBase
        {
            public FunctionToAscii()
                : base("toASCII({0})", "TO_ASCII")
            {
            }

            public override Boolean IsFunctionWithVariableArgumentCount()
            {
                return true;
            }

            public override Int32 GetVariableArgumentCountMin()
            {
                // For TO_ASCII("a";"b";"c") only the second ";" (2 <= 2 < 3) raises the count; the
                // first gives 1, below the minimum.
                return 2;
            }

            public override Int32 GetVariableArgumentCountMax()
            {
                return 3;
            }

            public override FunctionArgumentType[] GetArgumentTypes()
            {
                return this.GetVariableArgumentTypes();
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return this.GetVariableArgumentWrapping();
            }
        }

        /// <summary>
        /// Gets its quotation wrapping from FunctionStringArg; a class may derive from a type
        /// declared after it.
        /// </summary>
        public class FunctionToInteger : FunctionStringArg
        {
            public FunctionToInteger()
                : base("toInteger({0})", "TO_INTEGER") // only executable, if Text contains an Integer
            {
            }
        }

        /// <summary>
        /// Keeps the single default argument type but wraps it in quotation; base of TO_INTEGER and
        /// the IS_VALID_* checks.
        /// </summary>
        public class FunctionStringArg : FunctionBase
        {
            protected FunctionStringArg(String ctcString, String ipeString) : base(ctcString, ipeString)
            {
            }

            public override FunctionArgumentWrapping[] GetArgumentWrapping()
            {
                return new FunctionArgumentWrapping[] { FunctionArgumentWrapping.Quotation };
            }
        }

        public class FunctionIsValidSignal : FunctionStringArg
        {
            public FunctionIsValidSignal()
                : base("isValidSignal({0})", "IS_VALID_SIGNAL")
            {
            }
        }

        public class FunctionIsValidMethod : FunctionStringArg
        {
            public FunctionIsValidMethod()
                : base("isValidMethod({0})", "IS_VALID_METHOD")
            {
            }
        }

        public class FunctionIsValidDatafile : FunctionStringArg
        {
            public FunctionIsValidDatafile()
                : base("isValidDataFile({0})", "IS_VALID_DATAFILE")
            {
            }
        }
        #endregion
        #endregion
        #endregion

        #region operand elements
        /// <summary>
        /// Every operand answers IsOperand with true; the one-string constructor passes null as the
        /// IPE form.
        /// </summary>
        public class OperandBase : ScriptExpressionElement
        {
            #region Construction
            protected OperandBase(String name)
                : base(name, null)
            {

            }

            protected OperandBase(String ctcString, String ipeString)
                : base(ctcString, ipeString)
            {

            }
            #endregion
            #region properties
            public override Boolean IsOperand()
            {
                return true;
            }
            #endregion
        }

        /// <summary>
        /// Operands written without quotes: numbers and the keyword operands such as SYSTEM_TIME or
        /// SPECIAL_VIN.
        /// </summary>
        public class OperandUnwrapped : OperandBase
        {
            #region Construction
            public OperandUnwrapped(String name)
                : base(name)
            {

            }

            protected OperandUnwrapped(String ctcString, String ipeString)
                : base(ctcString, ipeString)
            {

            }
            #endregion
            #region properties
            public override Boolean CanFollow(ElementBase previousElement)
            {
                // An unquoted operand may start the expression.
                if (previousElement == null)
                {
                    return true;
                }
                // After a bare function keyword an operand needs a "(" first: "SIN 1" fails.
                if (previousElement.IsFunction())
                {
                    return false;
                }
                // Text starting with "-" is exempt from this rule and the next. Numbers are read
                // before operators, so "2-1" is read as the operand 2 followed by the operand -1,
                // and these checks let that pass.
                if (previousElement.IsBracketClose() && !this.Text.StartsWith("-")) // special case value "-1"
                {
                    return false;
                }
                if (previousElement.IsOperand() && !this.Text.StartsWith("-")) // special case value "-1"
                {
                    return false;
                }
                return true;
            }

            #endregion
        }

        public class OperandDoubleValue : OperandUnwrapped
        {
            #region Construction
            /// <summary>
            /// Formats with the invariant culture, so the CTC number always uses "." as decimal
            /// separator; a parsed "1e+3" becomes the text "1000".
            /// </summary>
            public OperandDoubleValue(Double value)
                : base(value.ToString(CultureInfo.InvariantCulture))
            {
            }
            #endregion
        }

        public class OperandSystemTime : OperandUnwrapped
        {
            #region Construction
            /// <summary>
            /// SYSTEM_TIME is written as "systemtime()"; SYSTEM_TIME_FORMATTED comes before it in
            /// the keyword table.
            /// </summary>
            public OperandSystemTime() : base("systemtime()", "SYSTEM_TIME")
            {
            }
            #endregion
        }

        public class OperandSystemTimeFormatted : OperandUnwrapped
        {
            #region Construction
            public OperandSystemTimeFormatted() : base("systemtimeString()", "SYSTEM_TIME_FORMATTED")
            {
            }
            #endregion
        }

        public class OperandMeasTime : OperandUnwrapped
        {
            #region Construction
            /// <summary>
            /// MEAS_TIME is written as "meastime()"; MEAS_TIME_FORMATTED comes before it in the
            /// keyword table.
            /// </summary>
            public OperandMeasTime() : base("meastime()", "MEAS_TIME")
            {
            }
            #endregion
        }

        public class OperandMeasTimeFormatted : OperandUnwrapped
        {
            #region Construction
            public OperandMeasTimeFormatted() : base("meastimeString()", "MEAS_TIME_FORMATTED")
            {
            }
            #endregion
        }

        public class OperandCountDatasetsClosed : OperandUnwrapped
        {
            #region Construction
            public OperandCountDatasetsClosed() : base("closed_datasets()", "COUNT_DATASETS_CLOSED")
            {
            }
            #endregion
        }

        public class OperandFrontnumber : OperandUnwrapped
        {
            #region Construction
            /// <summary>
            /// FRONTNUMBER, SPECIAL_VIN and SPECIAL_ODO all write a specialtagvalue call with a
            /// fixed quoted tag name.
            /// </summary>
            public OperandFrontnumber() : base("specialtagvalue(\"fn\")", "FRONTNUMBER")
            {
            }
            #endregion
        }


        public class OperandSpecialVin : OperandUnwrapped
        {
            #region Construction
            public OperandSpecialVin() : base("specialtagvalue(\"vin\")", "SPECIAL_VIN")
            {
            }
            #endregion
        }

        public class OperandSpecialOdo : OperandUnwrapped
        {
            #region Construction
            public OperandSpecialOdo() : base("specialtagvalue(\"odo\")", "SPECIAL_ODO")
            {
            }
            #endregion
        }

        /// <summary>
        /// Quoted operands: the text between the quotes is passed as the CTC string, and
        /// IsWrappedOperand answers true, which ValidateFunctionStatement requires of typed
        /// arguments.
        /// </summary>
        public class OperandWrapped : OperandBase
        {
            #region Construction
            public OperandWrapped(String name)
                : base(name)
            {

            }
            #endregion
            #region properties
            public override Boolean IsWrappedOperand()
            {
                return true;
            }

            public override Boolean CanFollow(ElementBase previousElement)
            {
                // A quoted operand is only allowed directly after "(" or ";", so quoted names can
                // only be function arguments: it is rejected at the start, after an operator,
                // after ")" and after another operand, so "\"a\" + \"b\"" fails.
                if (previousElement == null)
                {
                    return false;
                }
                if (previousElement.IsBracketOpen())
                {
                    return true;
                }
                if (previousElement.IsArgumentSeparator())
                {
                    return true;
                }
                return false;
            }
            #endregion
        }

        /// <summary>
        /// The quoted argument of TEXT, read in multiline mode by ParseNextElement.
        /// </summary>
        public class OperandText : OperandWrapped
        {
            #region Construction
            public OperandText(String text)
                : base(text)
            {
            }

            #endregion
            #region properties

            public override Boolean IsText()
            {
                return true;
            }

            public override Boolean IsHtml()
            {
                // Looks for anything shaped like a tag: "<", at least one character other than
                // ">", then ">". "<b>x</b>" matches; "a < b" and "<>" do not.
                return Regex.Match(this._ipe, "<[^>]+>").Success;
            }
            #endregion
        }

        /// <summary>
        /// The quoted argument of PARAMETER_VALUE; ValidateFunctionStatement resolves it against
        /// ProjParams only for elements of this kind.
        /// </summary>
        public class OperandProjectParameterKey : OperandWrapped
        {
            #region Construction
            public OperandProjectParameterKey(String key)
                : base(key)
            {
            }
            #endregion
            #region properties
            public override Boolean IsProjectParameterKey()
            {
                return true;
            }

            public override String GetWrappedOperandName()
            {
                // Answers with the stored CTC string directly.
                return _ctc;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Decides the group type: BracketStatement when brackets are to be added, otherwise a
        /// plain ScriptExpressionElementGroup.
        /// </summary>
        protected override ElementBase CreateElementGroup(List<ElementBase> elements, Boolean wrapInBrackets = false)
        {
            return wrapInBrackets ? new BracketStatement(elements) : new ScriptExpressionElementGroup(elements);
        }
        #endregion

        #region properties

        /// <summary>
        /// Root system of the node passed to the constructor, or null when that node was null;
        /// ConvertToCTC copies it onto each level-one element before converting it.
        /// </summary>
        public IMalNode MalSystem { get; private set; }

        /// <summary>
        /// True, if the ipeExpression contains htmlcode. Otherwise false.
        /// </summary>
        public Boolean ContainsHTML { get; private set; }
        #endregion
        #region Construction

        /// <summary>
        /// Collects the variables and function templates for the editor from the system tree around
        /// node. Every node gathered in operandNodes becomes one FormulaOperand, in gathering
        /// order, unless the loop below filters it out. Then fixed keyword operands and one
        /// FormulaElement template per function keyword are appended. node.Extension must be a
        /// LoggerObject, or the cast for the trigger list throws. formulaPoolElements is always set
        /// to null.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public static void GetScriptExpressionEditorLists(IMalNode node, 
            out List<FormulaOperand> variables,
            out List<FormulaElement> operators,
            out FormulaPoolElement[] formulaPoolElements)
        {
            // Gathered in this order: channels, triggers, then methods, file formats and project
            // parameters when a Datasets node exists, then Ecu nodes, DAQ lists, partitions,
            // datasets and bus connectors.
            var operandNodes = new List<IMalNode>();

            // adds Channels
            var channels = node.MalSystem.GetChannelList();
            operandNodes.AddRange(channels);
            // A channel whose name is in this collection is later offered under its Reference
            // instead of its Name.
            var baseChannelNames = FormulaWorkspaceOwner.GetNonUniqueChannelNames(channels);

            // adds Triggers
            var triggers = ((LoggerObject)node.Extension).GetTriggerList();
            operandNodes.AddRange(triggers);

            // The child whose Extension is Datasets, or null; with null, methods, file formats,
            // project parameters and datasets are all left out.
            var datasets = node.MalSystem.ChildMalNodeList.Find(x => x.Extension is Datasets);

            if (datasets != null)
            {
                // adds Methods from MethodNodes
                foreach (var method in Datasets.GetAllIMethodNodesOfDatasets(datasets).Select(y => ((IMethod)y.Extension).MethodMalNode))
                {
                    // Contains keeps each method node at most once, even when several datasets
                    // lead to the same one.
                    if (!operandNodes.Contains(method))
                    {
                        operandNodes.Add(method);
                    }
                }

                // adds FileFormats from FileFormatNodes
                foreach (var fileFormat in Datasets.GetAllFileFormatNodesOfDatasets(datasets).ToList())
                {
                    // File format nodes are kept at most once, as with methods.
                    if (!operandNodes.Contains(fileFormat))
                    {
                        operandNodes.Add(fileFormat);
                    }
                }

                // adds ProjectSettings
                var projSetPars = node.MalSystem.GetChildListOfType("DatasetProjectSettings", false)
                    .SelectMany(x => x.ChildMalNodeList).OfType<IMalProjectParameter>()
                    .Where(x => !string.IsNullOrEmpty(x.ParameterKey) && !x.ParameterKey.Equals("Template"))
                    .ToList();

                // Project parameters come from the children of all DatasetProjectSettings nodes;
                // those with an empty key or the key "Template" were already filtered out.
                if (projSetPars.Count > 0)
                {
                    operandNodes.AddRange(projSetPars);
                }
            }

            // Walks Connector, then EcuConfiguration, then Ecu children and keeps only the Ecu
            // nodes; they are added as operands and are also the roots for the DAQ list search
            // below.
            var connectors = node.MalSystem.ChildMalNodeList
                .Where(x => x.Extension is Connector)
                .SelectMany(connector => connector.ChildMalNodeList)
                .Where(x => x.Extension is EcuConfiguration)
                .SelectMany(config => config.ChildMalNodeList)
                .Where(x => x.Extension is Ecu)
                .ToList();
            operandNodes.AddRange(connectors);

            // DAQ lists sit two levels below each Ecu node; polling lists are excluded.
            var daqLists = connectors
                .SelectMany(station => station.ChildMalNodeList)
                .SelectMany(protocol => protocol.ChildMalNodeList)
                .Where(z => z.Extension is EcuDaqListBase && !((EcuDaqListBase)z.Extension).IsPollingList).ToList();
            operandNodes.AddRange(daqLists);

            // adds Partitions
            var diskPartitions = node.MalSystem.ChildMalNodeList.Find(x => x.TypeName == "DiskPartitions");
            // Without a "DiskPartitions" node no partitions are offered; within it only children
            // with TypeName "DiskPartition" count.
            if (diskPartitions != null)
            {
                var appDataParitions = diskPartitions.ChildMalNodeList.Where(v => v.TypeName == "DiskPartition").ToList();
                operandNodes.AddRange(appDataParitions);
            }

            // adds Datasets
            if (datasets != null)
            {
                // Both plain and ring buffer datasets are offered.
                var datasetList = datasets.ChildMalNodeList.Where(x => x.Extension is Dataset || x.Extension is DatasetRingbuffer).ToList();
                operandNodes.AddRange(datasetList);
            }

            var blBusConectors = Connector.GetAllConnectorNodesOfSystem(node.MalSystem);
            operandNodes.AddRange(blBusConectors);

            // The capacity is only a hint; the filters below can leave the list shorter than
            // operandNodes.
            variables = new List<FormulaOperand>(operandNodes.Count);
            for (var i = 0; i < operandNodes.Count; i++)
            {
                var operandNode = operandNodes[i];
                // Video and audio input signals are never offered.
                if (operandNode.Extension is VideoInSignal || operandNode.Extension is AudioInSignal)
                {
                    continue;
                }

                // Trigger groups are skipped only when their parent extension is a
                // MonitoringRangeChannel; other trigger groups stay.
                if (operandNode.Extension is TriggerGroup && operandNode.ParentExtension is MonitoringRangeChannel)
                {
                    continue;
                }

                FormulaOperand variable;
                var pp = operandNode as IMalProjectParameter;
                // A project parameter is offered under its key, with its comment as description
                // and its name and value as extra properties.
                if (pp != null)
                {
                    if (string.IsNullOrEmpty(pp.ParameterKey))
                    {
                        continue;
                    }

                    variable = new FormulaOperand(pp.ParameterKey, pp.Comment);
                    variable.AddAdditionalProperty(Properties.Resources.ParameterName, pp.ParameterName);
                    variable.AddAdditionalProperty(Properties.Resources.ParameterValue, pp.ParameterValue);
                }
                else
                {
                    // Other nodes use their Name, or their Reference when the name is in
                    // baseChannelNames.
                    if (!baseChannelNames.Contains(operandNode.Name))
                    {
                        variable = new FormulaOperand(operandNode.Name, operandNode.Comment);
                    }
                    else
                    {
                        variable = new FormulaOperand(operandNode.Reference, operandNode.Comment);
                    }
                }

                // Every offered operand carries its reference and active flag; channels also carry
                // source and port.
                variable.AddAdditionalProperty(Properties.Resources.reference, operandNode.Reference);

                if (operandNode is IMalChannel)
                {
                    variable.AddAdditionalProperty(Properties.Resources.source, ((IMalChannel)operandNode).Source);
                    variable.AddAdditionalProperty(Properties.Resources.port, ((IMalChannel)operandNode).ConnectionInfo);
                }

                variable.AddAdditionalProperty(Properties.Resources.active, operandNode.Active);
                variables.Add(variable);
            }

            // The keyword operands that take no brackets; the names match keys of
            // ScriptExpressionOperatorTypes, so inserting one is parsed as the matching unquoted
            // operand.
            var specialVariables = new List<FormulaOperand>
            {
                new FormulaOperand("SYSTEM_TIME", Properties.ScriptExpressionEditorResources.SYSTEM_TIME, true),
                new FormulaOperand("SYSTEM_TIME_FORMATTED", Properties.ScriptExpressionEditorResources.SYSTEM_TIME_FORMATTED, true),
                new FormulaOperand("MEAS_TIME", Properties.ScriptExpressionEditorResources.MEAS_TIME, true),
                new FormulaOperand("MEAS_TIME_FORMATTED", Properties.ScriptExpressionEditorResources.MEAS_TIME_FORMATTED, true),
                new FormulaOperand("COUNT_DATASETS_CLOSED", Properties.ScriptExpressionEditorResources.COUNT_DATASETS_CLOSED, true),
                new FormulaOperand("FRONTNUMBER", Properties.ScriptExpressionEditorResources.FRONTNUMBER, true),
                new FormulaOperand("SPECIAL_VIN", Properties.ScriptExpressionEditorResources.SPECIAL_VIN, true),
                new FormulaOperand("SPECIAL_ODO", Properties.ScriptExpressionEditorResources.SPECIAL_ODO, true),
            };
            // The keyword operands are marked active unconditionally.
            specialVariables.ForEach(x => x.AddAdditionalProperty(Properties.Resources.active, true));
            variables.AddRange(specialVariables);

            // One template per function keyword; those written with "(;)" come with a separator
            // already in place for a second argument.
            operators = new List<FormulaElement>
            {
                new FormulaElement("TEXT()", Properties.ScriptExpressionEditorResources.TEXT),
                new FormulaElement("SIGNAL_VALUE()", Properties.ScriptExpressionEditorResources.SIGNAL_VALUE),
                new FormulaElement("SIGNAL_VALUE_STRING()", Properties.ScriptExpressionEditorResources.SIGNAL_VALUE_STRING),
                new FormulaElement("SIGNAL_UNIT()", Properties.ScriptExpressionEditorResources.SIGNAL_UNIT),
                new FormulaElement("SIGNAL_RAW()", Properties.ScriptExpressionEditorResources.SIGNAL_RAW),
                new FormulaElement("SIGNAL_NAME()", Properties.ScriptExpressionEditorResources.SIGNAL_NAME),
                new FormulaElement("SIGNAL_DESCRIPTION()", Properties.ScriptExpressionEditorResources.SIGNAL_DESCRIPTION),
                new FormulaElement("SIGNAL_SCALE()", Properties.ScriptExpressionEditorResources.SIGNAL_SCALE),
                new FormulaElement("SIGNAL_OFFSET()", Properties.ScriptExpressionEditorResources.SIGNAL_OFFSET),
                new FormulaElement("TRIGGER_STATE()", Properties.ScriptExpressionEditorResources.TRIGGER_STATE),
                new FormulaElement("TRIGGER_LEVEL()", Properties.ScriptExpressionEditorResources.TRIGGER_LEVEL),
                new FormulaElement("TRIGGER_PRETIME()", Properties.ScriptExpressionEditorResources.TRIGGER_PRETIME),
                new FormulaElement("TRIGGER_POSTTIME()", Properties.ScriptExpressionEditorResources.TRIGGER_POSTTIME),
                new FormulaElement("TRIGGER_COUNT()", Properties.ScriptExpressionEditorResources.TRIGGER_COUNT),
                new FormulaElement("METHOD_STATE()", Properties.ScriptExpressionEditorResources.METHOD_STATE),
                new FormulaElement("METHOD_PRETIME()", Properties.ScriptExpressionEditorResources.METHOD_PRETIME),
                new FormulaElement("METHOD_POSTTIME()", Properties.ScriptExpressionEditorResources.METHOD_POSTTIME),
                new FormulaElement("METHOD_DATAFILES()", Properties.ScriptExpressionEditorResources.METHOD_DATAFILES),
                new FormulaElement("METHOD_DATASIZE()", Properties.ScriptExpressionEditorResources.METHOD_DATASIZE),
                new FormulaElement("METHOD_SNAPSHOTS()", Properties.ScriptExpressionEditorResources.METHOD_SNAPSHOTS),
                new FormulaElement("METHOD_SNAPSHOTFILES()", Properties.ScriptExpressionEditorResources.METHOD_SNAPSHOTFILES),
                new FormulaElement("METHOD_SNAPSHOTSIZE()", Properties.ScriptExpressionEditorResources.METHOD_SNAPSHOTSIZE),
                new FormulaElement("PARAMETER_VALUE()", Properties.ScriptExpressionEditorResources.PARAMETER_VALUE),
                new FormulaElement("STATION_CONNECTED()", Properties.ScriptExpressionEditorResources.STATION_CONNECTED),
                new FormulaElement("STATION_VERSIONCHECK_RESULT()", Properties.ScriptExpressionEditorResources.STATION_VERSIONCHECK_RESULT),
                new FormulaElement("STATION_VERSIONCHECK_VERSION()", Properties.ScriptExpressionEditorResources.STATION_VERSIONCHECK_VERSION),
                new FormulaElement("DAQ_CONFIGURED(;)", Properties.ScriptExpressionEditorResources.DAQ_CONFIGURED),
                new FormulaElement("DAQ_STARTED(;)", Properties.ScriptExpressionEditorResources.DAQ_STARTED),
                new FormulaElement("PARTITION_TOTAL()", Properties.ScriptExpressionEditorResources.PARTITION_TOTAL),
                new FormulaElement("PARTITION_USED_MB()", Properties.ScriptExpressionEditorResources.PARTITION_USED_MB),
                new FormulaElement("PARTITION_USED_PERCENT()", Properties.ScriptExpressionEditorResources.PARTITION_USED_PERCENT),
                new FormulaElement("DATASET_SIZE()", Properties.ScriptExpressionEditorResources.DATASET_SIZE),
                new FormulaElement("DATASET_ID_GLOBAL()", Properties.ScriptExpressionEditorResources.DATASET_ID_GLOBAL),
                new FormulaElement("DATASET_ID_LOCAL()", Properties.ScriptExpressionEditorResources.DATASET_ID_LOCAL),
                new FormulaElement("CHECK_BUS(;)", Properties.ScriptExpressionEditorResources.CHECK_BUS),
                new FormulaElement("TO_CHAR()", Properties.ScriptExpressionEditorResources.TO_CHAR),
                new FormulaElement("TO_HEX()", Properties.ScriptExpressionEditorResources.TO_HEX),
                new FormulaElement("TO_HEX_FULL()", Properties.ScriptExpressionEditorResources.TO_HEX_FULL),
                new FormulaElement("TO_ASCII(;)", Properties.ScriptExpressionEditorResources.TO_ASCII),
                new FormulaElement("TO_INTEGER()", Properties.ScriptExpressionEditorResources.TO_INTEGER),
                new FormulaElement("IS_VALID_SIGNAL()", Properties.ScriptExpressionEditorResources.IS_VALID_SIGNAL),
                new FormulaElement("IS_VALID_METHOD()", Properties.ScriptExpressionEditorResources.IS_VALID_METHOD),
                new FormulaElement("IS_VALID_DATAFILE()", Properties.ScriptExpressionEditorResources.IS_VALID_DATAFILE),
                new FormulaElement("COS()", Properties.ScriptExpressionEditorResources.COS),
                new FormulaElement("SIN()", Properties.ScriptExpressionEditorResources.SIN),
                new FormulaElement("TAN()", Properties.ScriptExpressionEditorResources.TAN),
                new FormulaElement("ACOS()", Properties.ScriptExpressionEditorResources.ACOS),
                new FormulaElement("ASIN()", Properties.ScriptExpressionEditorResources.ASIN),
                new FormulaElement("ATAN()", Properties.ScriptExpressionEditorResources.ATAN),
                new FormulaElement("COSH()", Properties.ScriptExpressionEditorResources.COSH),
                new FormulaElement("SINH()", Properties.ScriptExpressionEditorResources.SINH),
                new FormulaElement("TANH()", Properties.ScriptExpressionEditorResources.TANH),
                new FormulaElement("EXP()", Properties.ScriptExpressionEditorResources.EXP),
                new FormulaElement("LOG()", Properties.ScriptExpressionEditorResources.LOG),
                new FormulaElement("LN()", Properties.ScriptExpressionEditorResources.LN),
                new FormulaElement("POW()", Properties.ScriptExpressionEditorResources.POW),
                new FormulaElement("SQRT()", Properties.ScriptExpressionEditorResources.SQRT),
                new FormulaElement("CEIL()", Properties.ScriptExpressionEditorResources.CEIL),
                new FormulaElement("FLOOR()", Properties.ScriptExpressionEditorResources.FLOOR),
                new FormulaElement("ABS()", Properties.ScriptExpressionEditorResources.ABS),
                new FormulaElement("CRC8_SUM(;)", Properties.ScriptExpressionEditorResources.CRC8_SUM)
            };

            // No formula pool elements are provided.
            formulaPoolElements = null;
        }

        /// <summary>
        /// Runs the whole conversion during construction: ExpressionIPE and the validation lists
        /// must be set before ConvertToCTC, which reads both. Each optional list left null turns
        /// off validation for its argument kind. Callers read the result from ExpressionCTC and the
        /// status from Error.
        /// </summary>
        public ScriptExpressionSyntaxConverter(IMalNode malSystem,
                                               String ipeScriptExpression,
                                               List<Tuple<String, String, Boolean>> signals = null,
                                               List<Tuple<String, Boolean>> triggers = null,
                                               List<Tuple<String, Boolean, Boolean>> methods = null,
                                               Dictionary<String, String> projParams = null,
                                               List<Tuple<String, Boolean>> stations = null,
                                               List<Tuple<String, string, Boolean>> daqLists = null,
                                               List<Tuple<String, Boolean>> datasets = null,
                                               List<Tuple<String, Boolean, Boolean>> dataFiles = null,
                                               List<Tuple<String, Boolean>> partitions = null,
                                               List<String> busConnectors = null)
        {
            // Stores the root system of the given node, not the node itself; a null node gives
            // null.
            MalSystem = malSystem != null ? malSystem.MalSystem : null;
            ExpressionIPE = ipeScriptExpression;
            this._validationResources = new ValidationResources(signals, triggers, methods, projParams, stations, daqLists, datasets, dataFiles, partitions, busConnectors);
            // The returned message is stored as Error, so a failed conversion is reported through
            // that property.
            Error = ConvertToCTC();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Steps: tokenize with DoParse, set ContainsHTML, check that the "(" and ")" counts match,
        /// build the level-one elements, then join their CTC. Each failing step returns its error
        /// at once, and ExpressionCTC is assigned only when all steps succeed.
        /// </summary>
        private SyntaxConverterErrorMessage ConvertToCTC()
        {
            List<ElementBase> parsedElements;
            var message = this.DoParse(this.ExpressionIPE, out parsedElements);
            if (message.ErrorCode != SyntaxConverterErrorCode.NoError)
            {
                // After a parse error, ContainsHTML and ExpressionCTC are left unset.
                return message;
            }

            // find out, if <input> contains htmlcode
            ContainsHTML = parsedElements.OfType<ScriptExpressionElement>().Any(x => x.IsHtml());

            // Only the counts are compared: "((1)" fails with 2 against 1, while ")(" has equal
            // counts and passes this check. ContainsHTML has already been set at this point even
            // if the check fails.
            var countBracketOpen = parsedElements.Count(x => x.IsBracketOpen());
            var countBracketClose = parsedElements.Count(x => x.IsBracketClose());
            if (countBracketOpen != countBracketClose)
            {
                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.BracketLevelMismatch);
            }

            // GetLevelOneElements turns the flat element list into the top-level elements whose
            // conversions are joined below.
            message = this.GetLevelOneElements(parsedElements, out var levelOneList);
            if (message.ErrorCode != SyntaxConverterErrorCode.NoError)
            {
                return message;
            }

            var valueCtc = string.Empty;
            foreach (var levelOneElement in levelOneList)
            {
                // Each level-one element receives the system node before its CTC is built.
                levelOneElement.MalSystem = MalSystem;
                valueCtc += levelOneElement.ConvertToCTC();
            }

            ExpressionCTC = valueCtc;

            // A default message stands for NoError.
            return new SyntaxConverterErrorMessage();
        }

        #region validation

        /// <summary>
        /// Checks each argument of one function call against its expected FunctionArgumentType.
        /// Arguments of type Any are skipped; every other argument must be a quoted operand. Each
        /// type block ends with continue when the name is found once and is active, returns a
        /// specific error when the name is inactive or found more than once, and otherwise falls
        /// through to the InvalidOperand return at the bottom of the loop. A null resource list
        /// accepts every name of that type.
        /// </summary>
        protected override SyntaxConverterErrorMessage ValidateFunctionStatement(ElementBase functionStatementBase)
        {
            // Every element of this syntax is a ScriptExpressionElement, so the cast holds for
            // statements it builds.
            var functionStatement = (ScriptExpressionElement)functionStatementBase;

            var argumentTypes = functionStatement.GetArgumentTypes();
            // argumentTypes is indexed with a, so it must have at least this many entries;
            // argument a is read as child a of the statement.
            var expectedFollowingArgumentCount = functionStatement.GetExpectedFollowingArgumentCount();
            for (var a = 0; a < expectedFollowingArgumentCount; a++)
            {
                var expectedArgumentType = argumentTypes[a];
                if (expectedArgumentType == FunctionArgumentType.Any)
                {
                    continue;
                }

                var currentArgument = functionStatement.GetChildElement(a);
                // Unquoted arguments fail here for every typed argument: SIGNAL_VALUE(1) gives
                // InvalidOperand naming "1" and the function text.
                if (!currentArgument.IsWrappedOperand())
                {
                    return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InvalidOperand, currentArgument.Text, functionStatement.Text);
                }

                if (expectedArgumentType == FunctionArgumentType.Signal)
                {
                    // validate Signal in _validationResources.Signals
                    if (this._validationResources.Signals == null)
                    {
                        continue;
                    }

                    // Exact, case-sensitive match on Item1 first; one active entry whose Item1
                    // equals the text accepts it.
                    var validSignalsReference = this._validationResources.Signals.FindAll(x => x.Item1 == currentArgument.Text);
                    if (validSignalsReference.Count == 1)
                    {
                        if (validSignalsReference[0].Item3)
                        {
                            continue;
                        }

                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveSignal, currentArgument.Text);
                    }
                    if (validSignalsReference.Count > 1)
                    {
                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                    }

                    // Item2 is tried only when no Item1 matches; with no match in either, control
                    // reaches the InvalidOperand return.
                    if (validSignalsReference.Count == 0)
                    {
                        var validSignalsNames = this._validationResources.Signals.FindAll(x => x.Item2 == currentArgument.Text);
                        if (validSignalsNames.Count == 1)
                        {
                            if (validSignalsNames[0].Item3)
                            {
                                continue;
                            }

                            return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveSignal, currentArgument.Text);
                        }
                        if (validSignalsNames.Count > 1)
                        {
                            return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                        }
                    }
                }

                if (expectedArgumentType == FunctionArgumentType.Trigger)
                {
                    // validate Trigger in _validationResources.Triggers
                    if (this._validationResources.Triggers == null)
                    {
                        continue;
                    }

                    // Triggers are matched on Item1 only; no match ends in InvalidOperand.
                    var validTriggers = this._validationResources.Triggers.FindAll(x => x.Item1 == currentArgument.Text);
                    if (validTriggers.Count == 1)
                    {
                        if (validTriggers[0].Item2)
                        {
                            continue;
                        }
                        
                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveTrigger, currentArgument.Text);
                    }
                    if (validTriggers.Count > 1)
                    {
                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                    }
                }

                if (expectedArgumentType == FunctionArgumentType.Method || expectedArgumentType == FunctionArgumentType.RingbufferMethod)
                {
                    // validate Method in _validationResources.Methods
                    if (this._validationResources.Methods == null)
                    {
                        continue;
                    }

                    var validMethodsReference = this._validationResources.Methods.FindAll(x => x.Item1 == currentArgument.Text);
                    if (validMethodsReference.Count == 1)
                    {
                        // For ring buffer arguments an entry needs Item3 before its active flag is
                        // checked; a found entry without Item3 leaves this block with no result
                        // and ends in InvalidOperand.
                        if (expectedArgumentType == FunctionArgumentType.RingbufferMethod)
                        {
                            if (validMethodsReference[0].Item3)
                            {
                                if (validMethodsReference[0].Item2)
                                {
                                    continue;
                                }

                                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveMethod, currentArgument.Text);
                            }
                        }
                        else
                        {
                            if (validMethodsReference[0].Item2)
                            {
                                continue;
                            }
                           
                            return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveMethod, currentArgument.Text);
                        }
                    }
                    if (validMethodsReference.Count > 1)
                    {
                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                    }

                    // When no method has this Item1 and DataFiles is set, the same rules run on
                    // DataFiles, with Item2 as the active flag and Item3 as the ring buffer flag.
                    if (validMethodsReference.Count == 0 && this._validationResources.DataFiles != null)
                    {
                        var validMethodNames = this._validationResources.DataFiles.FindAll(x => x.Item1 == currentArgument.Text);
                        if (validMethodNames.Count == 1)
                        {
                            if (expectedArgumentType == FunctionArgumentType.RingbufferMethod)
                            {
                                if (validMethodNames[0].Item3)
                                {
                                    if (validMethodNames[0].Item2)
                                    {
                                        continue;
                                    }

                                    return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveMethod, currentArgument.Text);
                                }
                            }
                            else
                            {
                                if (validMethodNames[0].Item2)
                                {
                                    continue;
                                }

                                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveMethod, currentArgument.Text);
                            }
                        }
                        if (validMethodNames.Count > 1)
                        {
                            return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                        }
                    }
                }

                if (expectedArgumentType == FunctionArgumentType.ProjectParameterKey)
                {
                    if (this._validationResources.ProjParams == null)
                    {
                        continue;
                    }

                    // validate ProjectParameter in _validationResources.ProjParams
                    if (currentArgument.IsProjectParameterKey())
                    {
                        string projParam;
                        // A found key passes its value to SetElementText and is accepted; an
                        // unknown key gives InvalidParameterKey. A quoted argument that is not a
                        // key operand skips this block and ends in InvalidOperand.
                        if (this._validationResources.ProjParams.TryGetValue(currentArgument.Text, out projParam))
                        {
                            currentArgument.SetElementText(projParam);
                            continue;
                        }

                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InvalidParameterKey, currentArgument.Text);
                    }
                }

                if (expectedArgumentType == FunctionArgumentType.Station)
                {
                    if (this._validationResources.Stations == null)
                    {
                        continue;
                    }

                    // validate Station in _validationResources.Stations
                    var validStations = this._validationResources.Stations.FindAll(x => x.Item1 == currentArgument.Text);
                    // The inactive error reports the stored Item1, which equals the argument text
                    // here.
                    if (validStations.Count == 1)
                    {
                        if (validStations[0].Item2)
                        {
                            continue;
                        }

                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveStation, validStations[0].Item1);
                    }
                    if (validStations.Count > 1)
                    {
                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                    }
                }

                // A station argument of a DAQ function is accepted when any DAQ list has it as
                // Item2, regardless of active flags; otherwise it ends in InvalidOperand.
                if (expectedArgumentType == FunctionArgumentType.DaqListStation && (this._validationResources.DaqLists == null ||
                    this._validationResources.DaqLists.FindAll(x => x.Item2 == currentArgument.Text).Count > 0))
                {
                    continue;
                }

                if (expectedArgumentType == FunctionArgumentType.DaqList)
                {
                    if (this._validationResources.DaqLists == null)
                    {
                        continue;
                    }

                    // validate DaqList in _validationResources.DaqLists
                    var stationArgument = functionStatement.GetChildElement(a - 1);

                    // The preceding argument is taken as the station: DAQ_STARTED("ECU1";"List1")
                    // looks for the pair ("List1", "ECU1"). An inactive match is reported with the
                    // InactiveStation code, and no match with InvalidDaqList naming both. When
                    // stationArgument is null the block is skipped and InvalidOperand follows.
                    if (stationArgument != null)
                    {
                        var validDaqLists = this._validationResources.DaqLists.FindAll(x => x.Item1 == currentArgument.Text && x.Item2 == stationArgument.Text);

                        if (validDaqLists.Count == 1)
                        {
                            if (validDaqLists[0].Item3)
                            {
                                continue;
                            }

                            return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveStation, currentArgument.Text);
                        }
                        if (validDaqLists.Count > 1)
                        {
                            return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                        }

                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InvalidDaqList, currentArgument.Text, stationArgument.Text);
                    }
                }

                if (expectedArgumentType == FunctionArgumentType.Dataset)
                {
                    if (this._validationResources.Datasets == null)
                    {
                        continue;
                    }

                    // validate dataset in _validationResources.Datasets
                    var validDatasets = this._validationResources.Datasets.FindAll(x => x.Item1 == currentArgument.Text);
                    // Datasets are matched on Item1, with Item2 as the active flag.
                    if (validDatasets.Count == 1)
                    {
                        if (validDatasets[0].Item2)
                        {
                            continue;
                        }

                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactiveDataset, currentArgument.Text);
                    }
                    if (validDatasets.Count > 1)
                    {
                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                    }
                }

                if (expectedArgumentType == FunctionArgumentType.Partition)
                {
                    if (this._validationResources.Partitions == null)
                    {
                        continue;
                    }

                    // validate partition in _validationResources.Partitions
                    var validPartitions = this._validationResources.Partitions.FindAll(x => x.Item1 == currentArgument.Text);
                    // Partitions are matched on Item1, with Item2 as the validity flag.
                    if (validPartitions.Count == 1)
                    {
                        if (validPartitions[0].Item2)
                        {
                            continue;
                        }

                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InactivePartition, currentArgument.Text);
                    }
                    if (validPartitions.Count > 1)
                    {
                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                    }
                }
                
                if (expectedArgumentType == FunctionArgumentType.BusAlias)
                {
                    if (this._validationResources.BusConnectors == null)
                    {
                        continue;
                    }

                    // validate BusConnector in _validationResources.BusConnectors
                    var validBusConns = this._validationResources.BusConnectors.FindAll(x => x == currentArgument.Text);
                    // Bus connector names carry no active flag, so one exact match is enough; no
                    // match ends in InvalidOperand.
                    if (validBusConns.Count == 1)
                    {
                        continue;
                    }
                    if (validBusConns.Count > 1)
                    {
                        return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.AmbiguousOperandName, currentArgument.Text);
                    }
                }
                // Reached when a typed argument was not accepted by any block above, including
                // types not handled by any block.
                return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.InvalidOperand, currentArgument.Text, functionStatement.Text);
            }

            // All arguments passed.
            return new SyntaxConverterErrorMessage();
        }
        #endregion
        #region parse

        /// <summary>
        /// Reads one element starting at currPosition and advances it by the consumed length. It
        /// tries, in order, whitespace, a number, a keyword from ScriptExpressionOperatorTypes and
        /// a quoted operand, and the first success wins. Whitespace is consumed with elementIpe
        /// left null. When nothing matches, currPosition stays where it was and a SyntaxErrorNear
        /// message carries up to 40 characters around that position.
        /// </summary>
        protected override SyntaxConverterErrorMessage ParseNextElement(String expressionIpe, ref Int32 currPosition, out ElementBase elementIpe, ref List<ElementBase> parsedElements)
        {
            // Every pattern below is anchored with "^", so it only matches at the current
            // position.
            var expressionIpeTemp = expressionIpe.Substring(currPosition);
            Int32 elementLength = 0;
            elementIpe = null;
            var parsed = false;

            // is whitespace
            if (!parsed)
            {
                // searches for whitespaces
                var whiteSpaces = Regex.Match(expressionIpeTemp, @"^[\s]+");
                if (whiteSpaces.Success)
                {
                    elementLength = whiteSpaces.Length;
                    parsed = true;
                }
            }

            // is operand (double)
            if (!parsed)
            {
                // Matches an optional "-", digits, an optional fraction and an exponent only with
                // an explicit sign: "3.5" and "-2" match, "1e+5" matches whole, while "1e5" stops
                // after "1". Because numbers are tried before operators, a "-" directly before a
                // digit becomes part of the number.
                var doubleMatch = Regex.Match(expressionIpeTemp, @"^-?[0-9]+(?:\.?[0-9]+)?(?:[eE][-+][0-9]+)?");
                Double doubleResult;
                if (doubleMatch.Success && Double.TryParse(doubleMatch.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleResult))
                {
                    elementLength = doubleMatch.Length;
                    elementIpe = new OperandDoubleValue(doubleResult);
                    parsed = true;
                }
            }

            // is operator
            if (!parsed)
            {
                // StartsWith here is case-sensitive, so "and" is not read as AND. A keyword also
                // matches as a prefix of a longer word: "SINX" is read as SIN, and the next call
                // fails on "X".
                foreach (var scriptExpressionOperator in ScriptExpressionOperatorTypes)
                {
                    if (expressionIpeTemp.StartsWith(scriptExpressionOperator.Key))
                    {
                        elementLength = scriptExpressionOperator.Key.Length;
                        // Creates a fresh instance through the type's public parameterless
                        // constructor, so each occurrence in the text is its own object.
                        elementIpe = (ScriptExpressionElement)Activator.CreateInstance(scriptExpressionOperator.Value);
                        parsed = true;

                        // Every keyword other than ";" is complete here; the rest of the loop only
                        // does variable-argument bookkeeping for separators.
                        if (!elementIpe.IsArgumentSeparator())
                        {
                            break;
                        }

                        if (parsedElements.Count <= 2) // excludes function names or secret combinations of ";" and ")" as first parsed element
                        {
                            break;
                        }

                        // Scans backwards from the newest element, starting at level 1 (inside the
                        // bracket that holds this ";"). A "(" lowers the level and a ")" raises
                        // it, and separators are counted per level, so separators inside nested
                        // calls do not count for the enclosing call.
                        var bracketLevel = 1;
                        var argumentLevelElementCount = new Dictionary<Int32, Int32> { { bracketLevel, 0 } };
                        for (var parserIndex = parsedElements.Count - 1; parserIndex >= 0; parserIndex--)
                        {
                            // update bracketLevel
                            if (parsedElements[parserIndex].IsBracketOpen())
                            {
                                bracketLevel--;
                            }
                            if (parsedElements[parserIndex].IsBracketClose())
                            {
                                bracketLevel++;
                            }

                            // update argumentLevelElementCount
                            if (parsedElements[parserIndex].IsArgumentSeparator())
                            {
                                if (argumentLevelElementCount.ContainsKey(bracketLevel))
                                {
                                    argumentLevelElementCount[bracketLevel]++;
                                }
                                else
                                {
                                    argumentLevelElementCount.Add(bracketLevel, 1);
                                }
                            }

                            // block is only relevant for FunctionWithVariableArgumentCount
                            if (bracketLevel == 0 && parserIndex > 0)
                            {
                                // ignores ";" directly behind a function with variable argument count
                                if (parsedElements[parserIndex].IsFunctionWithVariableArgumentCount())
                                {
                                    // Reached one step after the check on the "(" found no
                                    // increment; the scan stops at the function keyword in front
                                    // of that bracket.
                                    break;
                                }

                                // ignores ";" in list of variable arguments
                                if (parsedElements[parserIndex - 1].IsFunctionWithVariableArgumentCount() && argumentLevelElementCount.ContainsKey(bracketLevel + 1))
                                {
                                    // At the "(" of the enclosing list, the element before it is
                                    // tested. inFunctionArguments is the number of separators
                                    // already seen at level 1 plus one, that is, the arguments
                                    // before this ";". At the second ";" of CRC8_SUM("a";"b";"c")
                                    // it is 2, and 2 <= 2 < 255 raises that function's
                                    // VariableArgumentCount.
                                    var inFunctionArguments = argumentLevelElementCount[bracketLevel + 1] + 1;

                                    var minVarArguments = parsedElements[parserIndex - 1].GetVariableArgumentCountMin();
                                    var maxVarArguments = parsedElements[parserIndex - 1].GetVariableArgumentCountMax();

                                    if (minVarArguments <= inFunctionArguments && inFunctionArguments < maxVarArguments)
                                    {
                                        ++(parsedElements[parserIndex - 1].VariableArgumentCount);
                                        break;
                                    }
                                }
                            }
                        }
                        // Ends the table walk once a ";" has been handled.
                        break;
                    }
                }
            }

            // is operand (wrapped)
            if (!parsed)
            {
                // multiline-mode is required, because JS-codes can be multiline
                var useMultiline = parsedElements.Count > 1 && parsedElements[parsedElements.Count - 1].IsBracketOpen() && ((ScriptExpressionElement)parsedElements[parsedElements.Count - 2]).IsTextFunction();
                // Multiline mode applies only to the quoted operand right after "TEXT(".
                String regexOperandWrapped;
                // In multiline mode "." also matches line breaks, and a backslash is consumed
                // together with the character after it, so an escaped quote counts as content when
                // a later quote closes the text; "\"\"" gives empty text. In the other mode the
                // quoted part must be non-empty and cannot span a "\n", and the first closing
                // quote ends it, so "\"\"" is a syntax error.
                if (useMultiline)
                {
                    // parser with multiline-mode activated, but "." can contain "\r"
                    regexOperandWrapped = "(?s)^\"((?:\\\\?.)*?)\"";
                }
                else
                {
                    regexOperandWrapped = "^\"(.+?)\"";
                }

                var operandMatchWrapped = Regex.Match(expressionIpeTemp, regexOperandWrapped);
                if (operandMatchWrapped.Success && operandMatchWrapped.Groups.Count == 2)
                {
                    // The consumed length includes both quotes, while name holds only the text
                    // between them.
                    elementLength = operandMatchWrapped.Length;
                    var name = operandMatchWrapped.Groups[1].Value;

                    parsed = true;

                    if (useMultiline)
                    {
                        // Text after "TEXT(" becomes an OperandText, whose tag check feeds
                        // ContainsHTML.
                        elementIpe = new OperandText(name);
                    }
                    else if (parsedElements.Count > 1 && parsedElements[parsedElements.Count - 1].IsBracketOpen() && ((ScriptExpressionElement)parsedElements[parsedElements.Count - 2]).IsProjectParameterFunction())
                    {
                        // Text after "PARAMETER_VALUE(" becomes a key operand, which
                        // ValidateFunctionStatement resolves against ProjParams.
                        elementIpe = new OperandProjectParameterKey(name);
                    }
                    else
                    {
                        // All other quoted names, such as signals, triggers or methods, become
                        // plain wrapped operands.
                        elementIpe = new OperandWrapped(name);
                    }
                }
            }

            // Adds zero when nothing matched, so the error window below is centred on the failing
            // position.
            currPosition += elementLength;

            if (parsed)
            {
                return new SyntaxConverterErrorMessage();
            }

            string expressionChunk;
            var hasPrefix = true;
            var hasPostfix = true;

            // Ermittlung des auszugebenden Ausschnittes
            {
                // onerror mit Kontext errorhandling
                var startIndex = currPosition - 20;
                // The window starts 20 characters before the failure and is 40 long, and "..."
                // marks each cut-off side. An error at 50 in a 100-character expression shows
                // characters 30 to 69 with "..." on both ends; an error at 5 in a 30-character
                // expression shows all 30 characters with none.
                if (startIndex < 0)
                {
                    startIndex = 0;
                    hasPrefix = false;
                }

                var length = 40;
                // Equality also clears the postfix, since the window then ends exactly at the last
                // character.
                if (length >= expressionIpe.Length - startIndex)
                {
                    length = expressionIpe.Length - startIndex;
                    hasPostfix = false;
                }

                expressionChunk = expressionIpe.Substring(startIndex, length);

                if (hasPrefix)
                {
                    expressionChunk = "..." + expressionChunk;
                }
                if (hasPostfix)
                {
                    expressionChunk = expressionChunk + "...";
                }
            }
            // The message carries only the text window, not the position.
            return new SyntaxConverterErrorMessage(SyntaxConverterErrorCode.SyntaxErrorNear, expressionChunk);
        }
        #endregion

        #endregion
   }
}

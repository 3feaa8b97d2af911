/*
 * NUnit tests that check how FormulaSyntaxConverter rewrites formulas from the IPE form into the
 * CTC form exposed by its ExpressionCTC property. Each test builds an input formula and the exact
 * string it should become, converts the input with a new converter, and compares the two. The
 * value sources supply string arrays: element 0 is the text that goes into the formula and element
 * 1 is the text expected in the output. The first group checks arithmetic operators between every
 * pairing of constant, variable, bracket and function operands, and the second checks infix
 * functions turned into prefix calls.
 */
using EldeLio.Configuration.HelperClasses;
using NUnit.Framework;

namespace EldeLio.Configuration.Tests
{
    [TestFixture]
    public partial class FormulaConverterTests
    {
        /// <summary>
        /// NUnit combines parameters that each have a ValueSource combinatorially by default, so
        /// this test runs once for every operation paired with every ordered pair of constants.
        /// </summary>
        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_ConstantConstant([ValueSource("basicArithmetic")]string[] operation, 
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            // The operator is concatenated with no spaces, so this also checks that operands
            // placed right against an operator are split correctly.
            string formula = num + operation[0] + num2;
            // Constants come through unchanged; only the operator text may differ between input
            // and output.
            string expectation = num + operation[1] + num2;

            // A fresh converter is built for each formula, and the conversion is read back through
            // ExpressionCTC.
            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            // This is an exact string comparison, so case, spacing and separators in the output
            // must all match the expectation.
            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_ConstantVariable([ValueSource("basicArithmetic")]string[] operation, 
            [ValueSource("constants")]string num)
        {
            // Variables are written with the IPE wrapper on input and must come out with the CTC
            // wrapper, so the test does not depend on the wrapper characters themselves.
            string formula = num + operation[0] + SyntaxConverterBase.WrapVariableIPE("var01");
            string expectation = num + operation[1] + SyntaxConverterBase.WrapVariableCTC("var01");

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_ConstantBracket([ValueSource("basicArithmetic")]string[] operation, 
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            // The bracket reuses num as its first operand; the text inside the parentheses,
            // including the spaces around "+", must be copied through untouched.
            string formula = num + operation[0] + "(" + num + " + " + num2 + ")";
            string expectation = num + operation[1] + "(" + num + " + " + num2 + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_ConstantFunction([ValueSource("basicArithmetic")]string[] operation,
            [ValueSource("constants")]string num)
        {
            // Function names are uppercase on input and expected in lowercase on output, and a
            // negative literal argument must stay as it is.
            string formula = num + operation[0] + "ABS(-5)";
            string expectation = num + operation[1] + "abs(-5)";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_VariableVariable([ValueSource("basicArithmetic")]string[] operation)
        {
            // Two wrapped variables on either side of the operator must each be rewrapped on their
            // own, with neither wrapper swallowing the operator.
            string formula = SyntaxConverterBase.WrapVariableIPE("var01") + operation[0] + SyntaxConverterBase.WrapVariableIPE("var02");
            string expectation = SyntaxConverterBase.WrapVariableCTC("var01") + operation[1] + SyntaxConverterBase.WrapVariableCTC("var02");

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_VariableConstant([ValueSource("basicArithmetic")]string[] operation,
            [ValueSource("constants")]string num)
        {
            string formula = SyntaxConverterBase.WrapVariableIPE("var01") + operation[0] + num;
            string expectation = SyntaxConverterBase.WrapVariableCTC("var01") + operation[1] + num;

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_VariableBracket([ValueSource("basicArithmetic")]string[] operation,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            // Same layout as the constant-bracket case, but with a variable on the left, so a
            // variable followed directly by "(" must not be mistaken for a function call.
            string formula = SyntaxConverterBase.WrapVariableIPE("var01") + operation[0] + "(" + num + " + " + num2 + ")";
            string expectation = SyntaxConverterBase.WrapVariableCTC("var01") + operation[1] + "(" + num + " + " + num2 + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_VariableFunction([ValueSource("basicArithmetic")]string[] operation)
        {
            // Checks that a function name directly after a variable and an operator is still
            // recognised and lowercased.
            string formula = SyntaxConverterBase.WrapVariableIPE("var01") + operation[0] + "ACOS(45)";
            string expectation = SyntaxConverterBase.WrapVariableCTC("var01") + operation[1] + "acos(45)";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_BracketBracket([ValueSource("basicArithmetic")]string[] operation,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            // Both operands are parenthesised groups, so the converter must match each closing
            // parenthesis to its own opening one rather than treating the whole span as one group.
            string formula = "(" + num + " + " + num2 + ")" + operation[0] + "(" + num + " + " + num2 + ")";
            string expectation = "(" + num + " + " + num2 + ")" + operation[1] + "(" + num + " + " + num2 + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_BracketConstant([ValueSource("basicArithmetic")]string[] operation,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            string formula = "(" + num + " + " + num2 + ")" + operation[0] + num;
            string expectation = "(" + num + " + " + num2 + ")" + operation[1] + num;

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_BracketVariable([ValueSource("basicArithmetic")]string[] operation,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            string formula = "(" + num + " + " + num2 + ")" + operation[0] + SyntaxConverterBase.WrapVariableIPE("var02");
            string expectation = "(" + num + " + " + num2 + ")" + operation[1] + SyntaxConverterBase.WrapVariableCTC("var02");

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_BracketFunction([ValueSource("basicArithmetic")]string[] operation,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            // DFF takes two arguments separated by ";" in the input form.
            string formula = "(" + num + " + " + num2 + ")" + operation[0] + "DFF(" + num + ";" + num2 + ")";
            // On output the function name is lowercased and the ";" separator becomes ",", while
            // the bracket before the operator stays as it is.
            string expectation = "(" + num + " + " + num2 + ")" + operation[1] + "dff(" + num + "," + num2 + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_FunctionFunction([ValueSource("basicArithmetic")]string[] operation)
        {
            // MF and LOG are renamed rather than just lowercased: MF becomes "mfr" and LOG becomes
            // "log10", and the ";" separators between MF's three arguments become ",".
            string formula = "MF(10.999;15;1)" + operation[0] + "LOG(-5.153)";
            string expectation = "mfr(10.999,15,1)" + operation[1] + "log10(-5.153)";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_FunctionConstant([ValueSource("basicArithmetic")]string[] operation,
            [ValueSource("constants")]string num)
        {
            // A function followed by a constant is the reverse of the ConstantFunction case; only
            // the function name changes.
            string formula = "SQRT(25)" + operation[0] + num;
            string expectation = "sqrt(25)" + operation[1] + num;

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_FunctionVariable([ValueSource("basicArithmetic")]string[] operation)
        {
            // The variable name contains a space ("var 01"), so the wrapping must keep names with
            // inner spaces intact instead of splitting them at the space.
            string formula = "SQRT(25)" + operation[0] + SyntaxConverterBase.WrapVariableIPE("var 01");
            string expectation = "sqrt(25)" + operation[1] + SyntaxConverterBase.WrapVariableCTC("var 01");

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_BasicArithmetic_FunctionBracket([ValueSource("basicArithmetic")]string[] operation,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            // MINOR is renamed to "min", its ";" separator becomes ",", and the negative second
            // argument is kept.
            string formula = "MINOR(25;-25)" + operation[0] + "(" + num + " + " + num2 + ")";
            string expectation = "min(25,-25)" + operation[1] + "(" + num + " + " + num2 + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        /// <summary>
        /// Here function11 supplies an infix function that sits between a preceding and a following
        /// operand in the input.
        /// </summary>
        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_ConstantConstant([ValueSource("function11")]string[] function, 
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            // The function token goes between the operands with no spaces, in the same way as the
            // arithmetic operators above.
            string formula = num + function[0] + num2;
            // The output is a prefix call with the left operand first and the right operand
            // second. For a hypothetical pair {"F", "f"} with num "3" and num2 "4", the input
            // "3F4" is expected to become "f(3,4)".
            string expectation = function[1] + "(" + num + "," + num2 + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_ConstantVariable([ValueSource("function11")]string[] function, 
            [ValueSource("constants")]string num)
        {
            string formula = num + function[0] + SyntaxConverterBase.WrapVariableIPE("var01");
            // The variable keeps its place as the second argument and only has its wrapper
            // changed, from IPE to CTC.
            string expectation = function[1] + "(" + num + "," + SyntaxConverterBase.WrapVariableCTC("var01") + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_ConstantBracket([ValueSource("function11")]string[] function, 
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            string formula = num + function[0] + "(" + num + " + " + num2 + ")";
            // The bracket on the right stays in its own parentheses inside the argument list,
            // which gives the doubled "))" at the end.
            string expectation = function[1] + "(" + num + ",(" + num + " + " + num2 + "))";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_ConstantFunction([ValueSource("function11")]string[] function,
            [ValueSource("constants")]string num)
        {
            // SIGN's argument is in exponent notation; it must be read as one number, so the "E"
            // and the "-" that follows it are not treated as separate tokens.
            string formula = num + function[0] + "SIGN(-9.9425E-21)";
            // The inner function becomes the second argument in its lowercased form, with no space
            // after the comma.
            string expectation = function[1] + "(" + num + ",sign(-9.9425E-21))";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_VariableVariable([ValueSource("function11")]string[] function)
        {
            string formula = SyntaxConverterBase.WrapVariableIPE("var01") + function[0] + SyntaxConverterBase.WrapVariableIPE("var02");
            string expectation = function[1] + "(" + SyntaxConverterBase.WrapVariableCTC("var01") + "," + SyntaxConverterBase.WrapVariableCTC("var02") + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_VariableConstant([ValueSource("function11")]string[] function,
            [ValueSource("constants")]string num)
        {
            string formula = SyntaxConverterBase.WrapVariableIPE("var01") + function[0] + num;
            string expectation = function[1] + "(" + SyntaxConverterBase.WrapVariableCTC("var01") + "," + num + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_VariableBracket([ValueSource("function11")]string[] function,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            string formula = SyntaxConverterBase.WrapVariableIPE("var01") + function[0] + "(" + num + " + " + num2 + ")";
            string expectation = function[1] + "(" + SyntaxConverterBase.WrapVariableCTC("var01") + ",(" + num + " + " + num2 + "))";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_VariableFunction([ValueSource("function11")]string[] function,
            [ValueSource("constants")]string num)
        {
            string formula = SyntaxConverterBase.WrapVariableIPE("var01")+ function[0] + "ROUND(" + num + ")";
            // ROUND is renamed to "rint" and, as a whole call, becomes the second argument of the
            // outer function.
            string expectation = function[1] + "(" + SyntaxConverterBase.WrapVariableCTC("var01") + ",rint(" + num + "))";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_BracketBracket([ValueSource("function11")]string[] function,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            string formula = "(" + num + " + " + num2 + ")" + function[0] + "(" + num + " + " + num2 + ")";
            // Each bracket group becomes one argument and keeps its own parentheses, so the call
            // opens with "((" and closes with "))".
            string expectation = function[1] + "((" + num + " + " + num2 + "),(" + num + " + " + num2 + "))";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_BracketConstant([ValueSource("function11")]string[] function,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            string formula = "(" + num + " + " + num2 + ")" + function[0] + num;
            // The left bracket becomes the first argument unchanged, and the constant after the
            // infix function becomes the second.
            string expectation = function[1] + "((" + num + " + " + num2 + ")," + num + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_BracketVariable([ValueSource("function11")]string[] function,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            string formula = "(" + num + " + " + num2 + ")" + function[0] + SyntaxConverterBase.WrapVariableIPE("var01");
            string expectation = function[1] + "((" + num + " + " + num2 + ")," + SyntaxConverterBase.WrapVariableCTC("var01") + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_BracketFunction([ValueSource("function11")]string[] function,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            string formula = "(" + num + " + " + num2 + ")" + function[0] + "PREV(90)";
            // PREV is renamed to "delay" and becomes the second argument after the bracket group.
            string expectation = function[1] + "((" + num + " + " + num2 + "),delay(90))";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_FunctionFunction([ValueSource("function11")]string[] function,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            string formula = "TANH(" + num + ")" + function[0] + "COSH(" + num2 + ")";
            // Both operands are single-argument functions that are lowercased and nested as the
            // two arguments of the outer call.
            string expectation = function[1] + "(tanh(" + num + "),cosh(" + num2 + "))";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_FunctionConstant([ValueSource("function11")]string[] function, 
            [ValueSource("constants")]string num)
        {
            // The left operand "2^12" is an infix caret, which the expectation shows turned into
            // "pow(2,12)". The caret must therefore be converted first and then nested, whole, as
            // the first argument of the outer function.
            string formula = "2^12" + function[0] + num;
            string expectation = function[1] + "(pow(2,12)," + num + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_FunctionVariable([ValueSource("function11")]string[] function)
        {
            // The same variable appears both inside MEAN and as the right operand, so the two
            // occurrences must be converted separately.
            string formula = "MEAN(" + SyntaxConverterBase.WrapVariableIPE("var01") + ")" + function[0] + SyntaxConverterBase.WrapVariableIPE("var01");
            // MEAN of a variable is not kept as a call; it becomes the CTC-wrapped variable
            // followed by ".avg".
            string expectation = function[1] + "(" + SyntaxConverterBase.WrapVariableCTC("var01") + ".avg," + SyntaxConverterBase.WrapVariableCTC("var01") + ")";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_FunctionBracket([ValueSource("function11")]string[] function,
            [ValueSource("constants")]string num, [ValueSource("constants")]string num2)
        {
            string formula = "LN(3)" + function[0] + "(" + num + " + " + num2 + ")";
            // LN is lowercased to "ln" and becomes the first argument, with the bracket group kept
            // in its own parentheses as the second.
            string expectation = function[1] + "(ln(3),(" + num + " + " + num2 + "))";

            string result = new FormulaSyntaxConverter(formula).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        /// <summary>
        /// function01 supplies functions that take only a following argument in parentheses.
        /// </summary>
        [TestAttribute]
        public void ConvertToCTC_FunctionWithOneFollowingArgument_Constant([ValueSource("function01")]string[] function,
            [ValueSource("constants")]string num)
        {
            string formula = function[0]+ "(" + num + ")";
            string expectation = function[1] + "(" + num + ")";

            // Unlike the earlier tests, this one builds the converter with the three-argument
            // constructor, passing null and true after the formula.
            string result = new FormulaSyntaxConverter(formula, null, true).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }

        [TestAttribute]
        public void ConvertToCTC_FunctionWithOneFollowingArgument_Variable([ValueSource("function01")]string[] function)
        {
            string formula = function[0] + "(" + SyntaxConverterBase.WrapVariableIPE("var01") + ")";
            // The function keeps a single argument, with only the name and the variable wrapper
            // expected to change.
            string expectation = function[1] + "(" + SyntaxConverterBase.WrapVariableCTC("var01") + ")";

            // Uses the same three-argument constructor as the constant case, so the two
            // single-argument tests differ only in the kind of argument.
            string result = new FormulaSyntaxConverter(formula, null, true).ExpressionCTC;

            Assert.AreEqual(expectation, result);
        }
    }
}

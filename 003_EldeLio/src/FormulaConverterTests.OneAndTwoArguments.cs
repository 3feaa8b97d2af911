/*
 * NUnit tests that check how FormulaSyntaxConverter rewrites a formula into its CTC form, read
 * back through ExpressionCTC. Each test builds an input string and an expected string in parallel.
 * Element 0 of a function pair starts the input and element 1 starts the expected text. Arguments
 * are constants, bracketed groups, wrapped variables or nested calls. The tests cover one, two and
 * three arguments. Between input and expected text, separators change from semicolons to commas,
 * keywords become lowercase, variables move from IPE to CTC wrapping, and some infix operators
 * become calls.
 */
using System;
using NUnit.Framework;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio.Configuration.Tests
{
    public partial class FormulaConverterTests
    {
        /////////////////  CONVERT FN    /////////////////
        #region ConvertFN

        [Test]
        public void ConvertToCTC_FunctionWithOneFollowingArgument_Bracket([ValueSource(nameof(function01))]string[] function, [ValueSource(nameof(constants))]string num)
        {
            // The parenthesized group is nested inside another one, so with num "5" this gives "(5
            // + (5))". The same text appears in both the input and the expected output. The
            // converter must therefore keep plain addition, spacing and nested parentheses exactly
            // as written, and only the function name in front may change.
            String bracket = "(" + num + " + (" + num + "))";
            // function[0] is the name in input syntax and function[1] is the name expected in CTC
            // output. Both come from the same array supplied by the function01 value source.
            String input = function[0] + bracket;
            string output = function[1] + bracket;
            // Unlike most tests here, this one uses the three-argument constructor with null and
            // true. Only the resulting ExpressionCTC is checked.
            var ACtc = new FormulaSyntaxConverter(input, null, true);
            Assert.AreEqual(output, ACtc.ExpressionCTC);

        }
        /// <summary>
        /// Checks that an infix shift inside the single argument is rewritten, while the outer
        /// function still only changes its name.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithOneFollowingArgument_Function([ValueSourceAttribute("function01")] string[] function)
        {

            // The left shift "-45<<2" has its operands in the order left then right.
            string input = function[0] + "(-45<<2)";
            // The expected call keeps that order, so "-45<<2" becomes "shl(-45,2)". The minus sign
            // stays attached to the first operand and no space is added after the comma.
            string output = function[1] + "(shl(-45,2))";
            var ACtc = new FormulaSyntaxConverter(input, null, true);
            Assert.AreEqual(output, ACtc.ExpressionCTC);

        }
        #endregion

        /////////////////  CONVERT FN, FN    /////////////////
        #region Convert_FN_FN
        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_ConstantConstant([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input4 = function[0] + $"({num};{num2})";
            // Only the separator and the function name differ from the input. With num "1" and
            // num2 "2", input "(1;2)" must come out as "(1,2)" after function[1]. Both constants
            // parameters draw from the same value source, so NUnit's default combinatorial
            // strategy also tests every pair where num equals num2.
            string output4 = function[1] + $"({num},{num2})";
            //Act
            var ACtc4 = new FormulaSyntaxConverter(input4);
            //Assert
            Assert.AreEqual(output4, ACtc4.ExpressionCTC);
        }

        /// <summary>
        /// The variable name "asdf" is wrapped with WrapVariableIPE for the input and
        /// WrapVariableCTC for the expectation. The test compares the two forms without relying on
        /// what either wrapper adds.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_ConstantVariable([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num)
        {   //Arrange
            // The constant comes first, followed by the semicolon and then the wrapped variable.
            string input5 = function[0] + $"({num};" + FormulaSyntaxConverter.WrapVariableIPE("asdf") + ")";
            // The expected text uses the same variable name, now in CTC wrapping, and a comma
            // replaces the semicolon.
            string output5 = function[1] + $"({num}," + FormulaSyntaxConverter.WrapVariableCTC("asdf") + ")";
            //Act
            var ACtc5 = new FormulaSyntaxConverter(input5);
            //Assert
            Assert.AreEqual(output5, ACtc5.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_ConstantBracket([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num)
        {
            // The second argument is a bracketed subtraction. Its inner spacing " - " must
            // survive, because the expected string repeats it character for character.
            string input6 = function[0] + $"({num};({num} - {num}))";
            string output6 = function[1] + $"({num},({num} - {num}))";
            var ACtc6 = new FormulaSyntaxConverter(input6);
            Assert.AreEqual(output6, ACtc6.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_ConstantFunction([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num)
        {
            // Despite its name, output5 holds the formula passed to the converter. "AND" is
            // written in uppercase here.
            string output5 = function[0] + $"({num};3 AND 5)";
            // Despite its name, input7 holds the expected result. It shows that the keyword AND
            // becomes "and" while the spaces around it are kept.
            string input7 = function[1] + $"({num},3 and 5)";
            var ACtc5 = new FormulaSyntaxConverter(output5);
            Assert.AreEqual(input7, ACtc5.ExpressionCTC);
        }


        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_VariableVariable([ValueSourceAttribute("function02")] string[] function)
        {
            // Both arguments are wrapped variables, so nothing but wrappers, the separator and the
            // function name can differ between the two strings.
            string input0 = function[0] + $"(" + FormulaSyntaxConverter.WrapVariableIPE("asdf") + ";" + FormulaSyntaxConverter.WrapVariableIPE("qwert") + ")";
            string output0 = function[1] + $"(" + FormulaSyntaxConverter.WrapVariableCTC("asdf") + "," + FormulaSyntaxConverter.WrapVariableCTC("qwert") + ")";
            var ACtc0 = new FormulaSyntaxConverter(input0);
            Assert.AreEqual(output0, ACtc0.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_VariableConstant([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num)
        {
            // Act
            string input2 = function[0] + $"(" + FormulaSyntaxConverter.WrapVariableIPE("asdf") + ";" + $"{num})";
            // The variable comes first, and the constant follows after the comma.
            string output2 = function[1] + $"(" + FormulaSyntaxConverter.WrapVariableCTC("asdf") + "," + $"{num})";
            var ACtc2 = new FormulaSyntaxConverter(input2);
            // Assert
            Assert.AreEqual(output2, ACtc2.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_VariableBracket([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num)
        {
            // "test1" appears twice, once as the first argument and once inside the bracketed
            // second argument.
            string input2 = function[0] + $"(" + FormulaSyntaxConverter.WrapVariableIPE("test1") + ";" + $"({num} + " + FormulaSyntaxConverter.WrapVariableIPE("test1") + "))";
            // Both occurrences of the variable must be rewrapped, including the one nested in the
            // bracket. The conversion therefore reaches inside parentheses and is not limited to
            // top-level arguments.
            string output2 = function[1] + $"(" + FormulaSyntaxConverter.WrapVariableCTC("test1") + $",({num} + " + FormulaSyntaxConverter.WrapVariableCTC("test1") + "))";
            var ACtc2 = new FormulaSyntaxConverter(input2);
            Assert.AreEqual(output2, ACtc2.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_VariableFunction([ValueSourceAttribute("function02")] string[] function)
        {
            //Arrange
            string output3 = function[0] + $"(" + FormulaSyntaxConverter.WrapVariableIPE("asdf") + ";" + $"TESTBIT(12;2))";
            // Here the names are reversed again: input6 is the expected text and output3 is the
            // converter input. The nested call TESTBIT(12;2) must become test_bit(12,2). The inner
            // call's own separator is converted as well as the outer one.
            string input6 = function[1] + $"(" + FormulaSyntaxConverter.WrapVariableCTC("asdf") + "," + $"test_bit(12,2))";
            //Act
            var ACtc3 = new FormulaSyntaxConverter(output3);
            //Assert
            Assert.AreEqual(input6, ACtc3.ExpressionCTC);
        }
        #endregion

        /////////////////  CONVERT FN, FN, FN   /////////////////
        #region Convert_FN_FN_FN 
        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_BracketBracket([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input1 = function[0] + $"({num}^(ABS(2 - " + FormulaSyntaxConverter.WrapVariableIPE("qwer") + ") AND " + num2 + $");(IF({num} OR {num2};{num};{num} + 3) * " + FormulaSyntaxConverter.WrapVariableIPE("asdf") + "))";
            // Traced with num "2" and num2 "3": "2^(ABS(2 - q) AND 3)" becomes "pow(2,(abs(2 - q)
            // and 3))". The caret's right operand is the whole bracketed group, which keeps its
            // own parentheses inside pow. In the second argument, IF's semicolons become commas
            // and OR becomes "or", while "(... * var)" stays a bracket.
            string output1 = function[1] + $"(pow({num},(abs(2 - " + FormulaSyntaxConverter.WrapVariableCTC("qwer") + $") and {num2})),(if({num} or {num2},{num},{num} + 3) * " + FormulaSyntaxConverter.WrapVariableCTC("asdf") + "))";
            var ACtc1 = new FormulaSyntaxConverter(input1);
            Assert.AreEqual(output1, ACtc1.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_BracketConstant([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"(({num} OR {num2});{num})";
            // The parentheses around the OR expression remain as they are, and only the keyword is
            // lowercased.
            string output = function[1] + $"(({num} or {num2}),{num})";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_BracketVariable([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"(({num} - {num2});" + FormulaSyntaxConverter.WrapVariableIPE("var1") + ")";
            // The subtraction in brackets is copied verbatim, and the variable after the comma is
            // rewrapped.
            string output = function[1] + $"(({num} - {num2})," + FormulaSyntaxConverter.WrapVariableCTC("var1") + ")";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }


        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_BracketFunction([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"(({num} XOR {num2});EDGE_POS(-1.92457E-154))";
            // XOR and EDGE_POS are lowercased, but the literal "-1.92457E-154" keeps its uppercase
            // E and its sign. Lowercasing therefore does not touch the text of numeric literals.
            string output = function[1] + $"(({num} xor {num2}),edge_pos(-1.92457E-154))";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_FunctionFunction([ValueSourceAttribute("function02")] string[] function)
        {
            //Arrange
            string input = function[0] + $"(IS_NOVALUE(" + FormulaSyntaxConverter.WrapVariableIPE("asdf") + ");TIME(-1.92457E-154))";
            // IS_NOVALUE(x) does not map to a renamed call. It expands to "(x!=x)", a
            // self-comparison with no spaces around "!=" and with the CTC-wrapped variable written
            // twice. TIME is only lowercased.
            string output = function[1] + $"((" + FormulaSyntaxConverter.WrapVariableCTC("asdf") + "!=" + FormulaSyntaxConverter.WrapVariableCTC("asdf") + "),time(-1.92457E-154))";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_FunctionConstant([ValueSourceAttribute("function02")] string[] function, [ValueSourceAttribute(nameof(constants))]string num)
        {
            //Arrange
            string input = function[0] + $"(IF(1;COUNT(6.23;91);(12 MOD 2.1));{num})";
            // Infix MOD becomes a call, so "(12 MOD 2.1)" turns into "(fmod(12,2.1))" and the
            // surrounding parentheses remain. COUNT is lowercased, and all separators inside IF
            // and COUNT become commas.
            string output = function[1] + $"(if(1,count(6.23,91),(fmod(12,2.1)))," + num + ")";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_FunctionVariable([ValueSourceAttribute("function02")] string[] function)
        {
            //Arrange
            string input = function[0] + $"(MEAN(14);" + FormulaSyntaxConverter.WrapVariableIPE("asfd") + ")";
            // MEAN becomes "movingavg". The name changes entirely rather than just changing case,
            // so the output name cannot come from lowercasing alone. This test again uses the
            // three-argument constructor with null and true.
            string output = function[1] + $"(movingavg(14)," + FormulaSyntaxConverter.WrapVariableCTC("asfd") + ")";
            //Act
            var ACtc = new FormulaSyntaxConverter(input, null, true);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_FunctionBracket([ValueSourceAttribute("function02")] string[] function)
        {
            //Arrange
            string input = function[0] + $"((" + FormulaSyntaxConverter.WrapVariableIPE("asfd") + " XOR LN(SQRT(44) - 91.1) AND 3^6);CEIL(1.9514E+90))";
            // Inside a chain of XOR and AND, "3^6" becomes "pow(3,6)" while the neighbouring
            // operators keep their spacing. LN and SQRT stay nested in the same order. CEIL keeps
            // its literal "1.9514E+90" unchanged, including the plus sign in the exponent.
            string output = function[1] + $"((" + FormulaSyntaxConverter.WrapVariableCTC("asfd") + " xor ln(sqrt(44) - 91.1) and pow(3,6)),ceil(1.9514E+90))";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        #endregion

        #region Convert_FN_FN_FN_FN
        /// <summary>
        /// With three constants parameters from the same source, NUnit's default combinatorial
        /// strategy runs every ordered triple. The test count grows with the cube of the number of
        /// constants.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantConstantConstant([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2, [ValueSourceAttribute(nameof(constants))]string num3)
        {
            //Arrange
            string input = function[0] + $"({num};{num2};{num3})";
            // With num "1", num2 "2" and num3 "3", the expected argument list is "(1,2,3)". Both
            // semicolons must be replaced.
            string output = function[1] + $"({num},{num2},{num3})";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantConstantVariable([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"({num};{num2};" + FormulaSyntaxConverter.WrapVariableIPE("var1") + ")";
            // The variable is in the last position, directly before the closing parenthesis.
            string output = function[1] + $"({num},{num2}," + FormulaSyntaxConverter.WrapVariableCTC("var1") + ")";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantConstantBracket([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"({num};{num2};({num} * {num2}))";
            // The third argument is a bracketed product, and its spacing and parentheses are kept
            // as written.
            string output = function[1] + $"({num},{num2},({num} * {num2}))";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantConstantFunction([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"({num};{num2};ABS({num2} * {num}))";
            // ABS keeps its operands in the order num2 then num. The converter is expected to
            // reproduce that order, not reorder it.
            string output = function[1] + $"({num},{num2},abs({num2} * {num}))";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantVariableConstant([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"({num};" + FormulaSyntaxConverter.WrapVariableIPE("var1") + $";{num2})";
            // The variable sits between two constants, so both commas around it must replace
            // semicolons.
            string output = function[1] + $"({num}," + FormulaSyntaxConverter.WrapVariableCTC("var1") + $",{num2})";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantVariableVariable([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num)
        {
            //Arrange
            string input = function[0] + $"({num};" + FormulaSyntaxConverter.WrapVariableIPE("var1") + ";" + FormulaSyntaxConverter.WrapVariableIPE("var2") + ")";
            // Two different variable names, var1 and var2, are each rewrapped independently.
            string output = function[1] + $"({num}," + FormulaSyntaxConverter.WrapVariableCTC("var1") + "," + FormulaSyntaxConverter.WrapVariableCTC("var2") + ")";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantVariableBracket([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"({num};" + FormulaSyntaxConverter.WrapVariableIPE("var1") + $";({num2} * {num}))";
            // The product in the third argument is written num2 first in both strings, so its
            // operand order must be preserved.
            string output = function[1] + $"({num}," + FormulaSyntaxConverter.WrapVariableCTC("var1") + $",({num2} * {num}))";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantVariableFunction([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"({num};" + FormulaSyntaxConverter.WrapVariableIPE("var1") + $";TIME({num} * {num2}))";
            // TIME wraps an arithmetic argument, and only its name is lowercased.
            string output = function[1] + $"({num}," + FormulaSyntaxConverter.WrapVariableCTC("var1") + $",time({num} * {num2}))";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantBracketConstant([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"({num};({num} * {num2});{num2})";
            // num2 is added by plain concatenation instead of interpolation. The resulting text is
            // the same form "(a,(a * b),b)".
            string output = function[1] + $"({num},({num} * {num2})," + num2 + ")";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantBracketVariable([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"({num};({num} * {num2});" + FormulaSyntaxConverter.WrapVariableIPE("var1") + ")";
            // The bracketed product is followed by a wrapped variable as the last argument.
            string output = function[1] + $"({num},({num} * {num2})," + FormulaSyntaxConverter.WrapVariableCTC("var1") + ")";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantBracketBracket([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"({num};({num} * {num2});({num2} / {num}))";
            // The expected string is split into two interpolated parts, which join into "(a,(a *
            // b),(b / a))". The division bracket keeps its spaces.
            string output = function[1] + $"({num},({num} * {num2})," + $"({num2} / {num}))";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantBracketFunction([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            //Arrange
            string input = function[0] + $"({num};({num} * {num2});MINOR({num2} / {num};2))";
            // MINOR becomes "min", so this name is replaced rather than just lowercased. Its inner
            // separator between the division and 2 becomes a comma.
            string output = function[1] + $"({num},({num} * {num2})," + $"min({num2} / {num},2))";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantFunctionConstant([ValueSourceAttribute("function03")] string[] function, [ValueSourceAttribute(nameof(constants))]string num, [ValueSourceAttribute(nameof(constants))]string num2)
        {
            // MAJOR takes a product and the constant 4 as its two arguments, placed between two
            // outer constants.
            string input = function[0] + $"({num};MAJOR({num} * {num2};4);{num2})";
            // MAJOR becomes "max" with its inner semicolon turned into a comma. With num "2" and
            // num2 "3", the arguments read "(2,max(2 * 3,4),3)".
            string output = function[1] + $"({num},max({num} * {num2},4)," + $"{num2})";
            //Act
            var ACtc = new FormulaSyntaxConverter(input);
            //Assert
            Assert.AreEqual(output, ACtc.ExpressionCTC);
        }
        #endregion
    }
}

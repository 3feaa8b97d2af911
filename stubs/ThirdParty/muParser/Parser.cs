// Stand-in for the maker's .NET wrapper of muParser (namespace muParser): the members the plug-in's formula check calls.
// Parsing and evaluation are handed to Debian's muparser library (package libmuparser2v5) through its C API; the wrapper
// adds the logger's formula functions, the calctables and a variable factory that hands out the defined variables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace muParser
{
    public class Parser
    {
        public enum EBaseType
        {
            tpDOUBLE
        }

        private const string Library = "libmuparser.so.2";

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate double Fun1(double a);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate double Fun2(double a, double b);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate double Fun3(double a, double b, double c);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate double StrFun2(IntPtr name, double x);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr Factory(IntPtr name, IntPtr userData);

        [DllImport(Library)] private static extern IntPtr mupCreate(int baseType);
        [DllImport(Library)] private static extern void mupRelease(IntPtr parser);
        [DllImport(Library)] private static extern void mupSetExpr(IntPtr parser, string expression);
        [DllImport(Library)] private static extern double mupEval(IntPtr parser);
        [DllImport(Library)] private static extern void mupSetVarFactory(IntPtr parser, Factory factory, IntPtr userData);
        [DllImport(Library)] private static extern void mupDefineNameChars(IntPtr parser, string chars);
        [DllImport(Library)] private static extern void mupDefineFun1(IntPtr parser, string name, Fun1 fun, int optimize);
        [DllImport(Library)] private static extern void mupDefineFun2(IntPtr parser, string name, Fun2 fun, int optimize);
        [DllImport(Library)] private static extern void mupDefineFun3(IntPtr parser, string name, Fun3 fun, int optimize);
        [DllImport(Library)] private static extern void mupDefineStrFun2(IntPtr parser, string name, StrFun2 fun);
        [DllImport(Library)] private static extern void mupDefineOprt(IntPtr parser, string name, Fun2 fun, int precedence, int associativity, int optimize);
        [DllImport(Library)] private static extern int mupError(IntPtr parser);
        [DllImport(Library)] private static extern IntPtr mupGetErrorMsg(IntPtr parser);
        [DllImport(Library)] private static extern int mupGetErrorCode(IntPtr parser);
        [DllImport(Library)] private static extern IntPtr mupGetErrorToken(IntPtr parser);
        [DllImport(Library)] private static extern int mupGetErrorPos(IntPtr parser);
        [DllImport(Library)] internal static extern IntPtr mupCreateVar();
        [DllImport(Library)] internal static extern void mupReleaseVar(IntPtr variable);

        // The logger's formula functions as the formula converter writes them. Those that work on a signal's course in
        // time see one sample here: filters give its value, changes, counts and integrals nothing yet.
        private static readonly Dictionary<string, Fun1> Functions1 = new Dictionary<string, Fun1>
        {
            { "ceil", Math.Ceiling }, { "floor", Math.Floor }, { "bit_not", a => ~(long)a },
            { "test_mask", a => (long)a != 0 ? 1 : 0 }, { "truesamples", a => a != 0 ? 1 : 0 },
            { "movingavg", a => a }, { "delay", a => a },
            { "tff", a => 0 }, { "stddiff", a => 0 }, { "edge_neg", a => 0 }, { "edge_pos", a => 0 }, { "time", a => 0 },
            { "sampleint", a => 0 }, { "sampleint_add", a => 0 }, { "sampleint_up", a => 0 }, { "stdint", a => 0 }
        };

        private static readonly Dictionary<string, Fun2> Functions2 = new Dictionary<string, Fun2>
        {
            { "pow", Math.Pow }, { "fmod", (a, b) => a % b }, { "shl", (a, b) => (long)a << (int)b }, { "shr", (a, b) => (long)a >> (int)b },
            { "bit_and", (a, b) => (long)a & (long)b }, { "bit_or", (a, b) => (long)a | (long)b }, { "bit_xor", (a, b) => (long)a ^ (long)b },
            { "test_bit", (a, b) => ((long)a >> (int)b) & 1 }, { "test_masks", (a, b) => ((long)a & (long)b) == (long)b ? 1 : 0 },
            { "mf", (a, b) => a }, { "count", (a, b) => 0 }, { "dff", (a, b) => 0 }, { "timediff", (a, b) => 0 }, { "timer", (a, b) => 0 }
        };

        private static readonly Dictionary<string, Fun3> Functions3 = new Dictionary<string, Fun3>
        {
            { "if", (c, a, b) => c != 0 ? a : b }, { "mfr", (a, b, c) => a }
        };

        // Word operators of the formula converter, with the precedences of ||, && and the logic operators.
        private static readonly Fun2 And = (a, b) => a != 0 && b != 0 ? 1 : 0;
        private static readonly Fun2 Or = (a, b) => a != 0 || b != 0 ? 1 : 0;
        private static readonly Fun2 Xor = (a, b) => (a != 0) != (b != 0) ? 1 : 0;
        private static readonly StrFun2 CalcTable = (name, x) => _this?.Lookup(Marshal.PtrToStringAnsi(name), x) ?? double.NaN;

        // The parser whose calctables the calctable function reads (set by SetThis).
        [ThreadStatic] private static Parser _this;

        private readonly IntPtr _handle;
        private readonly Factory _factory;
        private readonly Dictionary<string, ParserVariable> _variables = new Dictionary<string, ParserVariable>();
        private readonly Dictionary<string, List<KeyValuePair<double, double>>> _tables = new Dictionary<string, List<KeyValuePair<double, double>>>();
        private readonly Dictionary<string, bool[]> _tableModes = new Dictionary<string, bool[]>();
        private string _factoryError = string.Empty;

        public Parser(EBaseType baseType)
        {
            _handle = mupCreate(0);
            // Signal statistics are written as "<variable>.max", ".min", ".avg": the dot belongs to the name.
            mupDefineNameChars(_handle, "0123456789_.abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ");
            _factory = CreateVariable;
            mupSetVarFactory(_handle, _factory, IntPtr.Zero);
            foreach (var function in Functions1)
            {
                mupDefineFun1(_handle, function.Key, function.Value, 0);
            }
            foreach (var function in Functions2)
            {
                mupDefineFun2(_handle, function.Key, function.Value, 0);
            }
            foreach (var function in Functions3)
            {
                mupDefineFun3(_handle, function.Key, function.Value, 0);
            }
            mupDefineStrFun2(_handle, "calctable", CalcTable);
            mupDefineOprt(_handle, "or", Or, 1, 0, 0);
            mupDefineOprt(_handle, "xor", Xor, 1, 0, 0);
            mupDefineOprt(_handle, "and", And, 2, 0, 0);
            ThrowOnError();
        }

        ~Parser()
        {
            mupRelease(_handle);
        }

        public void DefineFactoryVar(string name, ParserVariable variable)
        {
            _variables[name] = variable;
        }

        public void ClearCalcTables()
        {
            _tables.Clear();
            _tableModes.Clear();
        }

        public void AddCalcTable(string name, bool interpolate, bool extrapolate)
        {
            _tables[name] = new List<KeyValuePair<double, double>>();
            _tableModes[name] = new[] { interpolate, extrapolate };
        }

        public void AddTablePoint(string tableName, double x, double y)
        {
            _tables[tableName].Add(new KeyValuePair<double, double>(x, y));
        }

        public void SetExpr(string expression)
        {
            _factoryError = string.Empty;
            mupSetExpr(_handle, expression);
            ThrowOnError();
        }

        public void SetThis()
        {
            _this = this;
        }

        public double Eval()
        {
            double result = mupEval(_handle);
            ThrowOnError();
            return result;
        }

        /// <summary>The last error of the variable factory; empty when there was none.</summary>
        public string GetVarFactoryLastError()
        {
            return _factoryError;
        }

        /// <summary>
        /// muParser asks the factory for every name it doesn't know: a defined variable (also with a statistic suffix) is
        /// handed out, any other name gets a variable of its own and is the factory's error.
        /// </summary>
        private IntPtr CreateVariable(IntPtr namePointer, IntPtr userData)
        {
            string name = Marshal.PtrToStringAnsi(namePointer);
            string baseName = name.Split('.')[0];
            string suffix = name.Substring(baseName.Length);
            if (_variables.TryGetValue(baseName, out ParserVariable variable) && (suffix == string.Empty || suffix == ".max" || suffix == ".min" || suffix == ".avg"))
            {
                return variable.Pointer;
            }
            _factoryError = "Unknown variable: " + name;
            variable = new ParserVariable();
            _variables[name] = variable;
            return variable.Pointer;
        }

        /// <summary>
        /// The calctable's value at x: between two points on their line (without interpolation the lower point's value);
        /// outside the points on the line of the outer two with extrapolation, else the outer point's value.
        /// </summary>
        private double Lookup(string tableName, double x)
        {
            if (!_tables.TryGetValue(tableName, out var table) || table.Count == 0)
            {
                return double.NaN;
            }
            var points = table.OrderBy(p => p.Key).ToList();
            bool interpolate = _tableModes[tableName][0], extrapolate = _tableModes[tableName][1];
            if (points.Count == 1 || (!extrapolate && x <= points[0].Key))
            {
                return points[0].Value;
            }
            if (!extrapolate && x >= points[points.Count - 1].Key)
            {
                return points[points.Count - 1].Value;
            }
            int i = Math.Max(0, Math.Min(points.Count - 2, points.FindLastIndex(p => p.Key <= x)));
            var low = points[i];
            var high = points[i + 1];
            if (!interpolate && x >= low.Key && x < high.Key)
            {
                return low.Value;
            }
            return low.Value + (x - low.Key) * (high.Value - low.Value) / (high.Key - low.Key);
        }

        private void ThrowOnError()
        {
            if (mupError(_handle) != 0)
            {
                throw new ParserException(Marshal.PtrToStringAnsi(mupGetErrorMsg(_handle)), mupGetErrorCode(_handle),
                    Marshal.PtrToStringAnsi(mupGetErrorToken(_handle)), mupGetErrorPos(_handle));
            }
        }
    }

    /// <summary>A variable of the parser: a double in memory that the muparser library manages.</summary>
    public class ParserVariable
    {
        internal IntPtr Pointer { get; } = Parser.mupCreateVar();

        ~ParserVariable()
        {
            Parser.mupReleaseVar(Pointer);
        }
    }
}

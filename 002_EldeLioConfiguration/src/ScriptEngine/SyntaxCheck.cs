/*
 * Managed wrapper around a native script syntax checker that is loaded from a DLL through
 * P/Invoke. The constructor creates one native object and keeps its handle; every public method
 * passes that handle to the matching export, and Dispose destroys the object. Setter methods
 * flatten managed arrays or small structs into parallel string and flag arrays with an explicit
 * count. Getter methods turn native output back into managed lists: string lists arrive as a block
 * of pointers that is copied and freed string by string, and record lists arrive as a contiguous
 * block walked one struct size at a time. What the getters return depends on what earlier calls on
 * the same handle supplied.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace ScriptEngine
{
    public class SyntaxCheck : IDisposable
    {
        /// <summary>
        /// Set once in the constructor and shared by every native call. Dispose releases the native
        /// object but does not reset this value, so an instance must not be used after Dispose.
        /// </summary>
        private readonly IntPtr _syntaxCheckHandPtr;

        /// <summary>
        /// Every export uses the cdecl convention. Where CharSet.Ansi is given, string and
        /// string-array arguments are converted to the system ANSI code page.
        /// </summary>
        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "Create", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr Create();

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "Destroy", CallingConvention = CallingConvention.Cdecl)]
        private static extern void Destroy(IntPtr syntaxCheckHandPtr);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "GetScriptEngineVersionMajor", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt16 GetScriptEngineVersionMajor(IntPtr syntaxCheckHandPtr);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "GetScriptEngineVersionMinor", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt16 GetScriptEngineVersionMinor(IntPtr syntaxCheckHandPtr);

        // -- SyntaxCheck ----------------------------------------------------------
        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "UpdateProgram", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UpdateProgram(IntPtr syntaxCheckHandPtr, string programText);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "CheckScriptExpression", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void CheckScriptExpression(IntPtr syntaxCheckHandPtr, string expressionText);

        /// <summary>
        /// For a string return marked LPStr, the marshaler copies the text into a managed string
        /// and then frees the native buffer with CoTaskMemFree.
        /// </summary>
        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "GetErrorMessages", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string GetErrorMessages(IntPtr syntaxCheckHandPtr);

        /// <summary>
        /// bn and bt are parallel arrays of length count; entry i of each describes the same alias.
        /// </summary>
        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportAliasNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportAliasNames(IntPtr syntaxCheckHandPtr, string[] bn, string[] bt, int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportSignalNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportSignalNames(IntPtr syntaxCheckHandPtr, string[] sn, int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportStations", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportStations(IntPtr syntaxCheckHandPtr, string[] stations, int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportStationDaqLists", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportStationDaqLists(IntPtr syntaxCheckHandPtr, string station, string[] daqLists, int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportTriggerNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportTriggerNames(IntPtr syntaxCheckHandPtr, string[] tn, int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportMethodNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportMethodNames(IntPtr syntaxCheckHandPtr, string[] mn, string[] dn, int count);

        /// <summary>
        /// I1 marshals each flag as a single byte instead of the default four-byte Win32 BOOL, so
        /// writeable[i] lines up with dn[i] on the native side.
        /// </summary>
        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportDataFiles", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportDataFiles(IntPtr syntaxCheckHandPtr, string[] dn, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] bool[] writeable, int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportDatasetNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportDatasetNames(IntPtr syntaxCheckHandPtr, string[] dn, int count);

        [DllImport("ScriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportPartitionNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportPartitionNames(IntPtr syntaxCheckHandPtr, string[] dn, int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportSpecialRoles", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportSpecialRoles(IntPtr syntaxCheckHandPtr, string[] sr, int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "SetImportSpecialTags", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetImportSpecialTags(IntPtr syntaxCheckHandPtr, string[] st, int count);

        /// <summary>
        /// Output-only pair: sn receives the start of a native array of count string pointers,
        /// which the managed side copies and then frees.
        /// </summary>
        [DllImport("scriptEngine.syntaxCheck.dll",
            EntryPoint = "GetUsedImportSignalNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetUsedImportSignalNames(IntPtr syntaxCheckHandPtr, out IntPtr sn, out int count);

        [DllImport("scriptEngine.syntaxCheck.dll",
            EntryPoint = "GetUsedImportTriggerNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetUsedImportTriggerNames(IntPtr syntaxCheckHandPtr, out IntPtr sn, out int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "GetExportSignalNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetExportSignalNames(IntPtr syntaxCheckHandPtr, out IntPtr sn, out int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "GetExportTriggerNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetExportTriggerNames(IntPtr syntaxCheckHandPtr, out IntPtr tn, out int count);

        /// <summary>
        /// Unlike the other export getters, this one is keyed by a trigger name and returns that
        /// trigger's groups as a pointer array.
        /// </summary>
        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "GetExportTriggerGroups", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetExportTriggerGroups(IntPtr syntaxCheckHandPtr, string name, out IntPtr tg, out int count);

        [DllImport("scriptEngine.SyntaxCheck.dll",
            EntryPoint = "GetExportMethodNames", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetExportMethodNames(IntPtr syntaxCheckHandPtr, out IntPtr mn, out int count);

        public SyntaxCheck()
        {
            _syntaxCheckHandPtr = Create();
        }

        public void Dispose()
        {
            Destroy(_syntaxCheckHandPtr);
        }

        /// <summary>
        /// Joins the two 16-bit parts with a dot. For example, major 3 and minor 12 give "3.12",
        /// with no zero padding.
        /// </summary>
        public string GetScriptEngineVersion()
        {
            return string.Format("{0}.{1}", GetScriptEngineVersionMajor(_syntaxCheckHandPtr), GetScriptEngineVersionMinor(_syntaxCheckHandPtr));
        }

        public void UpdateProgram(string programText)
        {
            UpdateProgram(_syntaxCheckHandPtr, programText);
        }

        public void CheckScriptExpression(string expressionText)
        {
            CheckScriptExpression(_syntaxCheckHandPtr, expressionText);
        }

        public string GetErrorMessages()
        {
            return GetErrorMessages(_syntaxCheckHandPtr);
        }

        public struct ImportedBusAlias
        {
            public string Name;
            public string Type;

            public ImportedBusAlias(string name, string type)
            {
                Name = name;
                Type = type;
            }
        }

        /// <summary>
        /// Two Select passes split the aliases into parallel name and type arrays, so names[i] and
        /// types[i] come from the same alias, and the count is the input length. A null array
        /// throws ArgumentNullException from Select before any native call is made.
        /// </summary>
        public void SetImportAliasNames(ImportedBusAlias[] aliases)
        {
            var bns = aliases.Select(x => x.Name).ToArray();
            var bts = aliases.Select(x => x.Type).ToArray();
            SetImportAliasNames(_syntaxCheckHandPtr, bns, bts, aliases.Length);
        }

        /// <summary>
        /// Forwards the caller's array as is; a null array throws NullReferenceException on Length
        /// before the native call is made.
        /// </summary>
        public void SetImportSignalNames(string[] signals)
        {
            SetImportSignalNames(_syntaxCheckHandPtr, signals, signals.Length);
        }

        public struct ImportedStation
        {
            public string Name;
            public List<string> DaqLists;

            public ImportedStation(string name, List<string> daqLists)
            {
                Name = name;
                DaqLists = daqLists;
            }
        }

        /// <summary>
        /// All station names are registered first, and then each station's DAQ lists are sent in a
        /// separate call keyed by its name. For station A with lists [x, y] and station B with an
        /// empty list, the native side gets SetImportStations([A, B], 2), then (A, [x, y], 2), then
        /// (B, [], 0). A station whose DaqLists is null throws NullReferenceException after the
        /// names have already been sent.
        /// </summary>
        public void SetImportStations(ImportedStation[] stations)
        {
            var sts = stations.ToList().Select(x => x.Name).ToArray();
            SetImportStations(_syntaxCheckHandPtr, sts, sts.Length);

            foreach (var station in stations)
            {
                SetImportStationDaqLists(_syntaxCheckHandPtr, station.Name, station.DaqLists.ToArray(), station.DaqLists.Count);
            }
        }

        public void SetImportTriggerNames(string[] triggers)
        {
            SetImportTriggerNames(_syntaxCheckHandPtr, triggers, triggers.Length);
        }

        public struct ImportedMethod
        {
            public string Name;
            public string DataFileName;

            public ImportedMethod(string name, string dataFileName)
            {
                Name = name;
                DataFileName = dataFileName;
            }
        }

        /// <summary>
        /// Parallel arrays again: mns[i] and dns[i] describe the same method, and the count is
        /// taken from the input length.
        /// </summary>
        public void SetImportMethodNames(ImportedMethod[] methods)
        {
            var mns = methods.Select(x => x.Name).ToArray();
            var dns = methods.Select(x => x.DataFileName).ToArray();
            SetImportMethodNames(_syntaxCheckHandPtr, mns, dns, methods.Length);
        }

        public struct ImportedDataFiles
        {
            public string Name;
            public bool Writeable;

            public ImportedDataFiles(string name, bool writeable)
            {
                Name = name;
                Writeable = writeable;
            }
        }

        /// <summary>
        /// Names and writeable flags are split into parallel arrays. The flags travel as one byte
        /// each because of the I1 marshaling on the import.
        /// </summary>
        public void SetImportDataFiles(ImportedDataFiles[] datafiles)
        {
            var dfs = datafiles.Select(x => x.Name).ToArray();
            var wr = datafiles.Select(x => x.Writeable).ToArray();
            SetImportDataFiles(_syntaxCheckHandPtr, dfs, wr, datafiles.Length);
        }

        /// <summary>
        /// ToArray hands the native call a fresh copy of the names, not the caller's array.
        /// </summary>
        public void SetImportDatasetNames(string[] names)
        {
            SetImportDatasetNames(_syntaxCheckHandPtr, names.ToArray(), names.Length);
        }

        public void SetImportPartitionNames(string[] names)
        {
            SetImportPartitionNames(_syntaxCheckHandPtr, names.ToArray(), names.Length);
        }

        public void SetImportSpecialRoles(string[] roles)
        {
            SetImportSpecialRoles(_syntaxCheckHandPtr, roles.ToArray(), roles.Length);
        }

        public void SetImportSpecialTags(string[] tags)
        {
            SetImportSpecialTags(_syntaxCheckHandPtr, tags.ToArray(), tags.Length);
        }


        /// <summary>
        /// The native call returns a block of count string pointers. The pointers are first copied
        /// into a managed array. Each string is then read as ANSI and only afterwards freed. The
        /// block itself is freed last, once no pointer in it is still needed.
        /// </summary>
        public List<string> GetUsedImportSignalNames()
        {
            int count;
            IntPtr begin;
            GetUsedImportSignalNames(_syntaxCheckHandPtr, out begin, out count);
            var intptr = new IntPtr[count];
            Marshal.Copy(begin, intptr, 0, count);

            var l = new List<string>();
            for(int i = 0; i < count; i++)
            {
                var str = Marshal.PtrToStringAnsi(intptr[i]);
                // Freed right after PtrToStringAnsi, which has already copied the characters into
                // the managed string.
                Marshal.FreeCoTaskMem(intptr[i]);
                l.Add(str);
            }
            Marshal.FreeCoTaskMem(begin);
            return l;
        }


        /// <summary>
        /// Same copy-then-free sequence as GetUsedImportSignalNames, applied to the trigger names
        /// the program uses.
        /// </summary>
        public List<string> GetUsedImportTriggerNames()
        {
            int count;
            IntPtr begin;
            GetUsedImportTriggerNames(_syntaxCheckHandPtr, out begin, out count);
            var intptr = new IntPtr[count];
            Marshal.Copy(begin, intptr, 0, count);

            var l = new List<string>();
            for (int i = 0; i < count; i++)
            {
                var str = Marshal.PtrToStringAnsi(intptr[i]);
                Marshal.FreeCoTaskMem(intptr[i]);
                l.Add(str);
            }
            Marshal.FreeCoTaskMem(begin);
            return l;
        }

        /// <summary>
        /// Mirrors one native export record. PtrToStructure fills it using the default sequential
        /// layout, so field order and types must match the native struct exactly. The fields are
        /// readonly because only the marshaler writes them.
        /// </summary>
        private struct ExportSignalData
        {
            public readonly string FullName;
            public readonly double SampleRate;
            public readonly string Unit;
            public readonly string SpecialRole;
        }

        /// <summary>
        /// Public, mutable counterpart of ExportSignalData that callers receive.
        /// </summary>
        public struct ExportedSignal
        {
            public string FullName;
            public double SampleRate;
            public string Unit;
            public string SpecialRole;

            public ExportedSignal(string fullname, double sr, string unit, string specialrole)
            {
                FullName = fullname;
                SampleRate = sr;
                Unit = unit;
                SpecialRole = specialrole;
            }
        }

        /// <summary>
        /// The records sit back to back in one block, and the pointer advances by the marshaled
        /// struct size at each step. In a 64-bit process that size is 32 bytes (three string
        /// pointers and one double, eight bytes each), so record i starts at begin + 32 * i.
        /// </summary>
        public List<ExportedSignal> GetExportSignalNames()
        {
            int count;
            IntPtr begin;
            GetExportSignalNames(_syntaxCheckHandPtr, out begin, out count);

            var ptr = begin;
            var l = new List<ExportedSignal>();
            for (int i = 0; i < count; i++)
            {
                var data = Marshal.PtrToStructure<ExportSignalData>(ptr);
                l.Add(new ExportedSignal(data.FullName, data.SampleRate, data.Unit, data.SpecialRole));
                ptr += Marshal.SizeOf<ExportSignalData>();
            }
            return l;
        }

        /// <summary>
        /// Native trigger record read by PtrToStructure. It has three string fields, so each record
        /// takes 24 bytes in a 64-bit process.
        /// </summary>
        private struct ExportTriggerData
        {
            public readonly string Name;
            public readonly string Type;
            public readonly string Mode;
        }

        public struct ExportedTrigger
        {
            public string Name;
            public string Type;
            public string Mode;
            public List<string> Groups;

            public ExportedTrigger(string name, string type, string mode, List<string> groups)
            {
                Name = name;
                Type = type;
                Mode = mode;
                Groups = groups;
            }
        }

        /// <summary>
        /// Each trigger costs a second native call. Its name is passed to GetExportTriggerGroups,
        /// which copies and frees the group strings before the record is stored. The walk then
        /// steps forward by the ExportTriggerData size.
        /// </summary>
        public List<ExportedTrigger> GetExportTriggerNames()
        {
            int count;
            IntPtr begin;
            GetExportTriggerNames(_syntaxCheckHandPtr, out begin, out count);

            var ptr = begin;
            var l = new List<ExportedTrigger>();
            for (int i = 0; i < count; i++)
            {
                var data = Marshal.PtrToStructure<ExportTriggerData>(ptr);
                var groups = this.GetExportTriggerGroups(data.Name);
                l.Add(new ExportedTrigger(data.Name, data.Type, data.Mode, groups));
                ptr += Marshal.SizeOf<ExportTriggerData>();
            }
            return l;
        }

        /// <summary>
        /// Same pattern as the other string-list getters: copy the pointer block, read and free
        /// each ANSI string, then free the block.
        /// </summary>
        public List<string> GetExportTriggerGroups(string trigger)
        {
            int count;
            IntPtr begin;
            GetExportTriggerGroups(_syntaxCheckHandPtr, trigger, out begin, out count);
            var intptr = new IntPtr[count];
            Marshal.Copy(begin, intptr, 0, count);

            var l = new List<string>();
            for (int i = 0; i < count; i++)
            {
                var str = Marshal.PtrToStringAnsi(intptr[i]);
                Marshal.FreeCoTaskMem(intptr[i]);
                l.Add(str);
            }
            Marshal.FreeCoTaskMem(begin);
            return l;
        }

        /// <summary>
        /// Native method record. Its field order must match the native struct because
        /// PtrToStructure reads the fields in sequence.
        /// </summary>
        private struct ExportMethodData
        {
            public readonly string Name;
            public readonly string Type;
            public readonly string FileType;
        }

        public struct ExportedMethod
        {
            public string Name;
            public string Type;
            public string FileType;

            public ExportedMethod(string name, string type, string filetype)
            {
                Name = name;
                Type = type;
                FileType = filetype;
            }
        }

        /// <summary>
        /// Walks count contiguous ExportMethodData records, stepping by their marshaled size, which
        /// is 24 bytes in a 64-bit process.
        /// </summary>
        public List<ExportedMethod> GetExportMethodNames()
        {
            int count;
            IntPtr begin;
            GetExportMethodNames(_syntaxCheckHandPtr, out begin, out count);

            var ptr = begin;
            var l = new List<ExportedMethod>();
            for (int i = 0; i < count; i++)
            {
                var data = Marshal.PtrToStructure<ExportMethodData>(ptr);
                l.Add(new ExportedMethod(data.Name, data.Type, data.FileType));
                ptr += Marshal.SizeOf<ExportMethodData>();
            }
            return l;
        }

    }
}

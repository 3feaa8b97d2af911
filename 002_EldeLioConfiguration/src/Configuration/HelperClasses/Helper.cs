/*
 * Static helpers for a configuration tree of IMalNode objects whose Extension holds a
 * LoggerObject. They cover priority numbering and sorting of child nodes, combined configuration
 * checks, checks on email addresses, encodings and ccmc filenames, locating Data and Help folders
 * next to the assembly, and finding overlapping or out-of-range signal bits in a message. The
 * priority methods pick children through PriorityChildItems or PrioritySortableChildElements and
 * then write 1-based "priority" values. CheckConfiguration clears DeletionRequested on every node
 * that has an extension before it ORs the per-node states together. CheckSignalSuperimposition
 * wraps signals in SignalInMessage records, lets the list overload fill their SharedBits and
 * LostBits, and then turns those lists into status information and warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;


namespace EldeLio.Configuration.HelperClasses
{
    // Helper for general purpose.
    public class Helper
    {
        /// <summary>
        /// Selects children that already have a "priority" parameter, have an extension not marked
        /// for deletion, and lack "noPrioritySorting". The extension is cast to LoggerObject, so a
        /// child with an extension of another type throws.
        /// </summary>
        public static List<IMalNode> PriorityChildItems(IMalNode node)
        {
            return node.ChildMalNodeList.Where(x => x.HasParameterValue("priority") && (x.Extension != null) && !((LoggerObject)x.Extension).DeletionRequested && !x.HasParameterValue("noPrioritySorting")).ToList();

        }

        /// <summary>
        /// Same filter as PriorityChildItems, except that it selects visible children instead of
        /// children that already hold "priority", so nodes without a priority are included.
        /// </summary>
        public static List<IMalNode> PrioritySortableChildElements(IMalNode node)
        {
            return node.ChildMalNodeList.Where(x => x.Visible && (x.Extension != null) && !((LoggerObject)x.Extension).DeletionRequested && !x.HasParameterValue("noPrioritySorting")).ToList();
        }

        /// <summary>
        /// Only visible nodes in the list have their children renumbered; children of hidden nodes
        /// keep their priorities.
        /// </summary>
        public static void SetPriorities(List<IMalNode> nodeList)
        {
            foreach (var item in nodeList.Where(x => x.Visible).ToList())
            {
                SetPriorityForChildren(item);
            }
        }

        /// <summary>
        /// Overwrites priorities with 1..n in ChildMalNodeList order, ignoring old values: three
        /// sortable children get 1, 2 and 3. Hidden or deletion-marked children keep what they had.
        /// </summary>
        public static void SetPriorityForChildren(IMalNode node)
        {
            var items = PrioritySortableChildElements(node);
            for (int i = 0; i < items.Count; i++)
            {
                items[i].WriteParameterValue("priority", Convert.ToUInt32(i + 1));
            }
        }

        /// <summary>
        /// Keeps existing priorities and fills only the missing ones with the 1-based index, so
        /// values may repeat. For example, if child A holds 2 and child B at index 1 has none, B
        /// also gets 2.
        /// </summary>
        public static void UpdatePriorityForChildren(IMalNode node)
        {
            var items = PrioritySortableChildElements(node);
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].HasParameterValue("priority"))
                {
                    // The value read is written back through Convert.ToUInt32 so that it is stored
                    // as uint.
                    items[i].WriteParameterValue("priority", Convert.ToUInt32(items[i].ReadParameterValue("priority", 0)));
                }
                else
                {
                    items[i].WriteParameterValue("priority", Convert.ToUInt32(i + 1));
                }
            }
        }



        /// <summary>
        /// Sets a priority for a node which is unique in the range of the given parentNode.
        /// </summary>
        public static void SetUniqueImportPriority(IMalNode node, List<IMalNode> nodeList)
        {
            int priority = 1;

            // Searches for the smallest positive priority not held by any other node in the list.
            // For example, if other nodes hold 1 and 2, the result is 3 after three passes.
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (node != nodeList[i] && nodeList[i].HasParameterValue("priority") && (uint)nodeList[i].ReadParameterValue("priority", 0) == priority)
                {
                    // Setting i to -1 makes the loop's i++ restart the scan at index 0, because a
                    // node checked earlier may already hold the new candidate value.
                    i = -1;
                    priority++;
                }
            }

            node.WriteParameterValue("priority", Convert.ToUInt32(priority));
        }

        public static List<IMalNode> SortForPriority(List<IMalNode> malNodes)
        {
            // Sorts the passed list in place by ascending "priority" and returns the same
            // instance. List.Sort is not stable, so nodes with equal priorities may change their
            // relative order.
            malNodes.Sort(delegate (IMalNode x, IMalNode y)
            {
                return ((uint)x.ReadParameterValue("priority", malNodes.IndexOf(x))).CompareTo(((uint)y.ReadParameterValue("priority", malNodes.IndexOf(y))));
            });

            return malNodes;
        }

        public static ConfigurationState CheckConfiguration(IMalNode systemNode)
        {
            // Gathers the descendants and the system node itself, so the root is reset and checked
            // as well.
            var allNodes = LoggerObject.GetAllChildNodesFlat(systemNode, false);
            allNodes.Add(systemNode);
            // Deletion flags set earlier are cleared before every check, for inactive nodes too.
            allNodes.Where(x => x.Extension != null).ToList().ForEach(x => ((LoggerObject)x.Extension).DeletionRequested = false);

            // Only active nodes are checked. Error (3) contains Warning's bit (1), so ORing
            // Warning with Error gives Error and the worst state wins.
            return allNodes.Where(o => o.Active && o.Extension != null).Aggregate(
                ConfigurationState.Ok,
                (current, o) => (current | ((LoggerObject)o.Extension).CheckConfiguration()));
        }

        public static string CheckLicences(IMalNode systemNode)
        {
            // Requires the system node's extension to be a Logger. If no licences are configured,
            // a status line is still added, with an empty list.
            var licences = ((Logger)systemNode.Extension).GetConfiguredLicenses();
            var licencesToString = string.Join(", ", licences);
            systemNode.AddStatusInformation(string.Format(Properties.Resources.LicensesRequired, licencesToString));
            return licencesToString;
        }

        public static string CheckPartitionReference(
            string partition,
            List<IMalNode> partitionNodes,
            ref bool warnEmpty,
            ref bool warnNotExisting,
            ref bool warnDeActive)
        {
            // The three ref flags stay set once raised, so after the first problem every later
            // call returns empty at once and a caller looping over references reports only that
            // first partition.
            if (warnEmpty || warnNotExisting || warnDeActive)
            {
                return string.Empty;
            }

            // A null or empty reference returns that same value, not string.Empty.
            warnEmpty = warnEmpty || string.IsNullOrEmpty(partition);
            if (warnEmpty)
            {
                return partition;
            }

            // Several partition nodes may share a name; the reference counts as deactivated only
            // when none of them is active. For example, two nodes named "P1" with one of them
            // active give no warning and an empty result.
            var partitionNode = partitionNodes.Where(x => x.Name == partition).ToList();
            warnNotExisting = partitionNode.Count == 0;
            warnDeActive = !warnNotExisting && !partitionNode.Any(x => x.Active);
            if (warnNotExisting || warnDeActive)
            {
                return partition;
            }
            return string.Empty;
        }

        /// <summary>
        /// Checks the validity of an email address.
        /// </summary>
        /// <param name="address">The email address string to check.</param>
        /// <returns>An error or warning string or <see cref="string.Empty"/> if the check succeeded.</returns>
        public static string CheckEmailAddress(string address)
        {
            // A missing address is an error, while an address that cannot be parsed is only a
            // warning.
            if (string.IsNullOrEmpty(address))
            {
                return Properties.Resources.ErrorEmptyEmailAddress;
            }

            try
            {
                // The MailAddress object is built only so its constructor parses the address; a
                // FormatException marks bad syntax.
                var mailAdress = new MailAddress(address);
            }
            catch (FormatException)
            {
                return Properties.Resources.WarningFormatFailureEmailAddress;
            }

            return string.Empty;
        }

        /// <summary>
        /// Clamps value to the bounds, so (15, 0, 10) returns 10 and (-3, 0, 10) returns 0.
        /// </summary>
        public static int LimitToRange(int value, int inclusiveMinimum, int inclusiveMaximum)
        {
            if (value < inclusiveMinimum) { return inclusiveMinimum; }
            if (value > inclusiveMaximum) { return inclusiveMaximum; }
            return value;
        }

        /// <summary>
        /// Walks up through ParentMalNode to the root and returns false if the node or any ancestor
        /// is inactive. A null node gives true.
        /// </summary>
        public static bool HierarchyActive(IMalNode node)
        {
            while (node != null)
            {
                if (!node.Active)
                {
                    return false;
                }
                node = node.ParentMalNode;
            }

            return true;
        }

        /// <summary>
        /// Builds "&lt;assembly folder&gt;&lt;subDir&gt;" with a trailing separator or a language
        /// folder.
        /// </summary>
        private static string GetPathTo(string subDir, bool localized)
        {
            // bin folder starts with directory of client executable
            var subPath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(LoggerObject)).Location);
            if (string.IsNullOrEmpty(subPath))
            {
                return string.Empty;
            }

            // append missing directory separation char
            if (!subPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                subPath += Path.DirectorySeparatorChar;
            }
            string lang = Path.DirectorySeparatorChar + Properties.Resources.LanguageCode + Path.DirectorySeparatorChar;
            // If the assembly itself is in a language subfolder, that folder is dropped. Substring
            // keeps one separator: "C:\app\de\" with lang "\de\" loses 4 characters, regains 1,
            // and gives "C:\app\".
            if (subPath.EndsWith(lang))
            {
                subPath = subPath.Substring(0, subPath.Length - lang.Length + 1);
            }

            string baseDatalogFolder = subPath + subDir;
            var localizedFolder = baseDatalogFolder + Path.DirectorySeparatorChar;

            // use language subfolder when localized
            if (localized) { localizedFolder = baseDatalogFolder + lang; }

            // use the localized subdir, if it exists, otherwise fall back to en-US
            // (localized) or to the folder without locale part

            if (Directory.Exists(localizedFolder))
            {
                return localizedFolder;
            }
            else
            {
                // The fallback path is returned without checking that it exists: "<base>\en-US\"
                // when localized, "<base>\" otherwise.
                var unlocalizedFolder = baseDatalogFolder + Path.DirectorySeparatorChar;
                if (localized)
                {
                    lang = Path.DirectorySeparatorChar + "en-US" + Path.DirectorySeparatorChar;
                    unlocalizedFolder = baseDatalogFolder + lang;
                }
                return unlocalizedFolder;
            }
        }

        /// <summary>
        /// Returns a valid path to Datalog data directory for the configuration files.</summary>
        /// <returns>A valid path to Datalog data directory.</returns>
        public static string GetDataPath()
        {
            return GetPathTo(@"Data", false);
        }

        /// <summary>
        /// Returns a valid path to Datalog help directory for help browser to find help files.</summary>
        /// <returns>A valid path to Datalog help directory.</returns>
        public static string GetHelpPath()
        {
            return GetPathTo(@"Help", true);
        }

        /// <summary>
        /// Checks the filename for ccmc files, as it will be used in URLs as part file may proceed in URLs without having to be URL-encoded.
        /// </summary>
        /// <param name="filenameWithoutPath">Input filename with extension.</param>
        /// <returns>True if the filename is valid, otherwise false.</returns>
        public static bool CheckCcmcFilenameValidity(string filenameWithoutPath)
        {
            // Any character other than a letter, digit, underscore, dot or hyphen makes the name
            // invalid, so "my file.ccmc" fails because of the space.
            if (new Regex(@"[^a-zA-Z0-9_\.-]").Matches(filenameWithoutPath).Count > 0)
            {
                return false;
            }

            // The extension comparison is case-sensitive, so ".CCMC" is rejected.
            if (Path.GetExtension(filenameWithoutPath) != ".ccmc")
            {
                return false;
            }

            return true;
        }

        public static string GetValidCcmcFilename(string initialFilename, string lastFilename, string configurationName)
        {
            // The name is taken from lastFilename first, then configurationName, then
            // initialFilename, and "datalog" is used when all are empty.
            var filename = initialFilename;

            if (!string.IsNullOrEmpty(lastFilename))
            {
                filename = lastFilename;
            }
            else if (!string.IsNullOrEmpty(configurationName))
            {
                filename = configurationName;
            }

            // at least some filename is required for web API
            if (string.IsNullOrEmpty(filename))
            {
                filename = "datalog";
            }

            // An empty replacement removes invalid characters instead of replacing them: "Test Run
            // #1" becomes "TestRun1" and then "TestRun1.ccmc".
            var ccmcFilename = ReplaceInvalidFilenameCharacters(filename, "");
            if (!ccmcFilename.EndsWith(".ccmc"))
            {
                ccmcFilename += ".ccmc";
            }

            return ccmcFilename;
        }

        // Replaces all chars not allowed in filenames for downloads shown in the UI
        public static string ReplaceInvalidFilenameCharacters(string filenameWithoutExtension, string extension, string replacement = "_")
        {
            // Each match is replaced everywhere in the string with String.Replace, so later
            // matches of the same character find nothing left to change. For example, "a b" with
            // ".txt" gives "a_b.txt". The extension is appended unchecked.
            return new Regex(@"[^a-zA-Z0-9_\.-]")
                .Matches(filenameWithoutExtension)
                .Cast<Match>()
                .Aggregate(filenameWithoutExtension, (current, match) => current.Replace(match.Value, replacement)) + extension;
        }

        public static string CharArrToString(char[] charArray, bool removeZeroChars = true)
        {
            // Removes every NUL, not only trailing padding, unless removeZeroChars is false.
            var str = new string(charArray);

            if (removeZeroChars)
            {
                str = str.Replace("\0", string.Empty);
            }
            return str;
        }

        /// <summary>
        /// Converts a string to a string literal.
        /// </summary>
        /// <param name="str">The string to convert</param>
        /// <returns>The string literal containing the str string</returns>
        public static string StringToStringLiteral(string str)
        {
            // The first pass turns each listed control character into its two-character escape,
            // and the second pass doubles the remaining backslashes. A backslash already followed
            // by an escape letter or a quote is left as it is, so the text "\n" (backslash, n)
            // stays unchanged.
            var tmpString = Regex.Replace(str, @"[\a\b\f\n\r\t\v\0]", arg =>
            {
                var dictionary = new Dictionary<string, string> {
                { "\a", @"\a" }, // Alert (beep, ASCII 7)
                { "\b", @"\b" }, // Backspace (ASCII 8)
                { "\f", @"\f" }, // Formfeed (ASCII 12)
                { "\n", @"\n" }, // Newline (ASCII 10)
                { "\r", @"\r" }, // Carriage-Return (ASCII 13)
                { "\t", @"\t" }, // Tab (ASCII 9)
                { "\v", @"\v" }, // Vertical Tab (ASCII 11)
                { "\0", @"\0" }, // Null (ASCII 0)
              };
                string str2 = arg.ToString();
                // The dictionary is rebuilt for each match; every character the pattern matches
                // has an entry.
                return dictionary.ContainsKey(str2) ? dictionary[str2] : "";
            });

            // Add backslashes in front of backslashes when not escaped
            return Regex.Replace(tmpString, @"(?!(\\a|\\b|\\f|\\n|\\r|\\t|\\v|\\0|\\""|\\'))[\\]", @"\\");
        }

        public static string ValidateEncoding(string encoding, string input)
        {
            try
            {
                // The exception fallback makes GetBytes throw on the first character the encoding
                // cannot represent, and the message reports that character and its index. An
                // unknown encoding name raises a different exception, which this method does not
                // catch.
                System.Text.Encoding.GetEncoding(encoding, System.Text.EncoderFallback.ExceptionFallback, System.Text.DecoderFallback.ExceptionFallback)
                    .GetBytes(input);
                return string.Empty;
            }
            catch (System.Text.EncoderFallbackException ex)
            {
                return string.Format(Properties.ScriptExpressionEditorResources.ValidationErrorIllegalCharacterXfoundAtIndexY, ex.CharUnknown, ex.Index);
            }
        }

        public static ConfigurationState CheckSignalSuperimposition(List<IMalNode> nodes, ushort messageDlc)
        {
            var result = ConfigurationState.Ok;
            var signalsInMessage = new List<ISignalInMessage>();
            // Only nodes that are IMalSignal are wrapped; other nodes are ignored.
            foreach (var node in nodes)
            {
                var malSignal = node as IMalSignal;
                if (malSignal != null)
                {
                    signalsInMessage.Add(new SignalInMessage(malSignal));
                }
            }

            CheckSignalSuperimposition(signalsInMessage, messageDlc);

            foreach (var item in signalsInMessage)
            {
                if (item.IsSuperimposed)
                {
                    ((IMalNode)item.MalSignal).AddStatusInformation(Properties.Resources.InformationSignalSuperimposed);
                }
                // ManageWarningStatus is called for every signal, with IsOutOfRange as its flag,
                // and the returned states are ORed into the result.
                result |= ((LoggerObject)((IMalNode)item.MalSignal).Extension).ManageWarningStatus(
                    LoggerObject.UniqueStatusId.WarningCanIdInvalid,
                    Properties.Resources.InformationSignalOutOfBounds, item.IsOutOfRange);
            }

            return result;
        }

        public static void CheckSignalSuperimposition(List<ISignalInMessage> signalsInMessage, ushort messageDlc)
        {
            // A DLC of 8 gives a 64-bit message.
            var messageBitCount = messageDlc * 8;

            // Maps each bit position to the signals that occupy it. The HashSet keeps a signal
            // listed twice from counting as two occupants.
            var bitOccupants = new Dictionary<int, HashSet<ISignalInMessage>>();

            foreach (var signalInMessage in signalsInMessage)
            {
                if (signalInMessage == null)
                {
                    continue;
                }

                var currentBit = signalInMessage.StartBit;

                if (signalInMessage.ByteOrder == ByteOrder.Motorola)
                {
                    // calculate signal bit for signalBit, startBit for Motorola should be the msb of the signal
                    var shift = 1 + (signalInMessage.StartBit / 8);
                    // Motorola byte positions are mirrored from the message end. With DLC 8,
                    // StartBit 7 gives 64-8+7 = 63 and StartBit 12 gives 64-16+4 = 52. A StartBit
                    // of 70 gives -2, which is recorded as lost.
                    currentBit = (messageBitCount - (shift * 8)) + (signalInMessage.StartBit % 8);
                }

                for (var i = 0; i < signalInMessage.BitCount; i++)
                {
                    // Bits outside 0..messageBitCount-1 go to LostBits and are never counted as
                    // shared.
                    if (currentBit < 0 || currentBit >= messageBitCount)
                    {
                        // Signal is out of message bounds so track it
                        signalInMessage.LostBits.Add(currentBit++);
                    }
                    else
                    {
                        if (!bitOccupants.ContainsKey(currentBit))
                        {
                            bitOccupants.Add(currentBit, new HashSet<ISignalInMessage>());
                        }

                        bitOccupants[currentBit++].Add(signalInMessage);
                    }

                    // In MEM the signal bits of Motorola signals should be counted from left over
                    // the next byte till you reach the right-most bit of the next byte
                    if (signalInMessage.ByteOrder == ByteOrder.Motorola
                        || signalInMessage.ByteOrder == ByteOrder.MsbFirst)
                    {
                        // When the position crosses a byte boundary, it moves back two bytes and
                        // so continues in the next lower byte. For example, after bit 63 the value
                        // 64 becomes 48.
                        if (currentBit % 8 == 0)
                        {
                            currentBit -= (2 * 8);
                        }
                    }
                }
            }

            foreach (var bitOccupant in bitOccupants)
            {
                // Bits with two or more occupants are added to the SharedBits of each occupant.
                if (bitOccupant.Value.Count >= 2)
                {
                    foreach (var signal in bitOccupant.Value)
                    {
                        signal.SharedBits.Add(bitOccupant.Key);
                    }
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Internal Helper Class which holds additional information about located signals in a message.
    /// </summary>
    public class SignalInMessage : ISignalInMessage
    {
        /// <summary>
        /// Copies position, length and byte order from the signal and keeps the signal so status
        /// can later be reported on its node.
        /// </summary>
        public SignalInMessage(IMalSignal malSignal)
        {
            MalSignal = malSignal;
            StartBit = malSignal.StartBit;
            BitCount = malSignal.BitCount;
            ByteOrder = malSignal.ByteOrder;
            SharedBits = new List<int>();
            LostBits = new List<int>();
        }

        /// <summary>
        /// With the defaults this describes one byte: start bit 0, 8 bits, Intel order. MalSignal
        /// stays null here.
        /// </summary>
        public SignalInMessage(int startBit = byte.MinValue, int bitCount = sizeof(byte) * 8, ByteOrder byteOrder = ByteOrder.Intel)
        {
            StartBit = startBit;
            BitCount = bitCount;
            ByteOrder = byteOrder;
            SharedBits = new List<int>();
            LostBits = new List<int>();
        }

        public IMalSignal MalSignal { get; private set; }
        public int StartBit { get; set; }
        public int BitCount { get; set; }
        public ByteOrder ByteOrder { get; set; }
        /// <summary>
        /// Both flags are derived from the lists that CheckSignalSuperimposition fills.
        /// </summary>
        public bool IsSuperimposed => SharedBits.Count > 0;
        public bool IsOutOfRange => LostBits.Count > 0;
        public List<int> SharedBits { get; private set; }
        public List<int> LostBits { get; private set; }
    }


}

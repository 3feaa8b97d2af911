/*
 * Imports signal tags from a CSV file onto display channel links and adds or removes those links
 * for single signals. Each line of the file gives a signal name in the first semicolon-separated
 * column and an optional comma-separated tag list in the second. Every channel of the system with
 * that name gets a link under this node, found among existing children or newly added, and its
 * "tag" parameter is set from the cleaned list. FuncAddSignalsTagByCsv asks the user for the file,
 * runs the import on each selected node's page, and then reports success or an error popup on this
 * node.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio {
    public class DisplayOpenAbkPage : DisplayPageBase {
        
        protected override void AddChannelLinkForSignal(IMalNode signal) {
            IMalChannelLink lc = MalNode.AddComponent("Display openABK Channel") as IMalChannelLink;
            lc.LinkedChannel = signal;
        }

        protected override void RemoveChannelLinkForSignal(IMalNode signal) {
            // Find returns null when no child matches, and only the first matching link is
            // removed.
            IMalNode nodeToRemove = MalNode.ChildMalNodeList.Find(x => x.TypeName == "Display openABK Channel" && ((IMalChannelLink)x).LinkedChannel == signal);
            if (nodeToRemove != null) {
                MalNode.RemoveComponent(nodeToRemove);
            }
        }

        /// <summary>
        /// Empty parts are dropped before trimming, so whitespace-only parts stay as empty strings:
        /// "a; ;b" becomes ["a", "", "b"].
        /// </summary>
        private static List<string> CleanCsvListLine(List<string> values, bool keepEmptyParts) {
            if (!keepEmptyParts) {
                values.RemoveAll(string.IsNullOrEmpty);
            }

            for (int i = 0; i < values.Count; i++) {
                values[i] = values[i].Trim();
            }

            return values;
        }

        private static List<string> ParseCsvListLine(string line, char separator, bool keepEmptyParts) {
            List<string> values = line.Split(separator).ToList();
            return CleanCsvListLine(values, keepEmptyParts);
        }

        private static IEnumerable<List<string>> ParseCsvList(string fileName, char separator, bool keepEmptyParts) {

            var lines = new List<List<string>>();
            // The whole file is read and parsed before any result is returned.
            using (var reader = new StreamReader(fileName)) {
                while (!reader.EndOfStream) {
                    string line = reader.ReadLine();
                    if (line != null) {
                        var values = ParseCsvListLine(line, separator, keepEmptyParts);
                        lines.Add(values);
                    }
                }
            }
            return lines;
        }

        public string AddSignalsTagByCsv(string fileName) {
            var lines = ParseCsvList(fileName, ';', false);
            string result = string.Empty;
            List<IMalChannel> existingSignals = MalNode.MalSystem.GetChannelList();
            foreach (var values in lines) {
                // Blank lines arrive here as empty lists because empty parts are dropped.
                if (values.Count == 0) {
                    continue;
                }
                string name = values[0];

                // find signal
                var signals = existingSignals.Where(x => x.Name == name).ToList();
                // An unknown name only adds a status message, and the loop moves on to the next
                // line.
                if (signals.Count == 0) {
                    MalNode.AddStatusInformation(string.Format(Configuration.Properties.Resources.InformationSignalNotFoundNotAdded, name));
                }

                // Several channels can share one name, and each of them gets its own link and the
                // same tags.
                foreach (IMalChannel signal in signals) {
                    // try to get display channel link
                    var node = MalNode.ChildMalNodeList.Find(x => x is IMalChannelLink && ((IMalChannelLink)x).LinkedChannel == signal) ??
                                        MalNode.AddComponent("Display openABK Channel");

                    var lc = (IMalChannelLink) node;
                    lc.LinkedChannel = signal;

                    // set tag list
                    if (values.Count > 1) {
                        // The tag cell is split again by commas and re-joined without spaces: "x,
                        // y,,z" becomes "x,y,z".
                        var tagList = ParseCsvListLine(values[1], ',', false);
                        // An empty tag cell leaves any existing tag parameter unchanged.
                        if (tagList != null && tagList.Count > 0) {
                            node.SetParameter("tag", string.Join(",", tagList));
                        }
                    }
                }
            }
            return result;
        }

        [ExcludeFromCodeCoverage]
        public string FuncAddSignalsTagByCsv(IMalNode[] nodes) {
            string result = string.Empty;
            try {
                string fileName = Configuration.HelperClasses.IPEDialogHelper.AskForFile(
                    new Configuration.HelperClasses.IPEDialogHelper.FileOpenParams(string.Empty, "CSV lists (*.csv)|*.csv", 0, false, false));
                // A cancelled dialog returns without adding any status message.
                if (string.IsNullOrEmpty(fileName)) {
                    return string.Empty;
                }
                foreach (IMalNode node in nodes) {
                    // Each node's Extension must be a DisplayOpenAbkPage, or the cast throws and
                    // the catch below turns that exception into the result.
                    result = ((DisplayOpenAbkPage)node.Extension).AddSignalsTagByCsv(fileName);
                    if (!string.IsNullOrEmpty(result)) {
                        break;
                    }
                }
            } catch (Exception ex) {
                result = ex.ToString();
            }
            
            // Status and popup are always reported on this node, whichever node produced the
            // result.
            if (string.IsNullOrEmpty(result)) {
                MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationAddingSignalsToOpenAbkSuccess);
            } else {
                MalNode.AddPopupMessage(CALVETIX.Shared.Types.StatusType.Error, result);
            }
            return result;
        }
    }
}

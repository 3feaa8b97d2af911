namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.Shared.Types;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Lantavio Compute Method Base
    /// </summary>
    public abstract class CompuMethodBase
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public string Source { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Compares the two double values.
        /// </summary>
        /// <param name="x">The first double value.</param>
        /// <param name="y">The second double value.</param>
        /// <param name="epsilon">The epsilon.</param>
        /// <returns>True if x==y, otherwise false.</returns>
        public static bool CompareDouble(double x, double y, double epsilon)
        {
            // The bound is inclusive. With an epsilon of 0, only identical values pass.
            return Math.Abs(x - y) <= epsilon;
        }

        /// <summary>
        /// Does the export.
        /// </summary>
        /// <param name="iw">The datalog configuration writer.</param>
        public abstract void DoExport(DatalogConfigurationWriter iw);
    }

    /// <summary>
    /// Lantavio Compute Method ScaleOffset.
    /// </summary>
    public class CompuMethodScaleOffset : CompuMethodBase
    {
        /// <summary>
        /// Gets the scale factor.
        /// </summary>
        /// <value>The scale factor.</value>
        public double ScaleFactor { get; internal set; }

        /// <summary>
        /// Gets the scale offset.
        /// </summary>
        /// <value>The scale offset.</value>
        public double ScaleOffset { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompuMethodScaleOffset"/> class.
        /// </summary>
        /// <param name="scaleFactor">The scale factor.</param>
        /// <param name="scaleOffset">The scale offset.</param>
        public CompuMethodScaleOffset(double scaleFactor, double scaleOffset)
        {
            this.Name = "scaleoffset";
            this.Source = string.Empty;
            this.ScaleFactor = scaleFactor;
            this.ScaleOffset = scaleOffset;
        }

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="scaleFactor">The scale factor.</param>
        /// <param name="scaleOffset">The scale factor.</param>
        /// <returns>True if equal, otherwise false.</returns>
        public bool CompareTo(double scaleFactor, double scaleOffset)
        {
            // double.Epsilon is the smallest positive double, so this is close to an exact match.
            // Tables use a tolerance of 1E-09 instead.
            return CompareDouble(ScaleFactor, scaleFactor, double.Epsilon) && CompareDouble(ScaleOffset, scaleOffset, double.Epsilon);
        }

        /// <summary>
        /// Does the export.
        /// </summary>
        /// <param name="iw">The datalog configuration writer.</param>
        public override void DoExport(DatalogConfigurationWriter iw)
        {
            iw.WriteOpenTag("scaleoffset");
            iw.WriteParameter("name", this.Name, DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);
            iw.WriteParameter("scale", this.ScaleFactor, DatalogParameterType.Double);
            iw.WriteParameter("offset", this.ScaleOffset, DatalogParameterType.Double);
            iw.WriteCloseTag("scaleoffset");
        }
    }

    /// <summary>
    /// Lantavio Compute Method CompuTable.
    /// </summary>
    public class CompuMethodCompuTable : CompuMethodBase
    {
        /// <summary>
        /// Gets the interpolation table.
        /// </summary>
        /// <value>The interpolation table.</value>
        public List<Tuple<double, double>> InterpolationTable { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompuMethodCompuTable"/> class.
        /// </summary>
        /// <param name="interpolationTable">The interpolation table.</param>
        public CompuMethodCompuTable(List<Tuple<double, double>> interpolationTable)
        {
            this.Name = "computable";
            this.Source = string.Empty;
            this.InterpolationTable = interpolationTable;
        }

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="interpolationTable">The interpolation table.</param>
        /// <returns>True if equal, otherwise false.</returns>
        public bool CompareTo(List<Tuple<double, double>> interpolationTable)
        {
            // Tables of different length never match, and this check also keeps the indexed access
            // below within range.
            if (this.InterpolationTable.Count != interpolationTable.Count)
            {
                return false;
            }

            // Points are compared pairwise by position, so the same points in a different order do
            // not match.
            return !this.InterpolationTable.Where((t, i) => !CompareDouble(t.Item1, interpolationTable[i].Item1, 1E-09) || !CompareDouble(t.Item2, interpolationTable[i].Item2, 1E-09)).Any();
        }

        /// <summary>
        /// Does the export.
        /// </summary>
        /// <param name="iw">The datalog configuration writer.</param>
        public override void DoExport(DatalogConfigurationWriter iw)
        {
            iw.WriteOpenTag("computab");
            iw.WriteParameter("name", this.Name, DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);
            iw.WriteParameter("interpolate", true, DatalogParameterType.Bool);

            foreach (var point in this.InterpolationTable)
            {
                iw.WriteOpenTag("tablepoint");
                iw.WriteParameter("x", point.Item1, DatalogParameterType.Double);
                iw.WriteParameter("y", point.Item2, DatalogParameterType.Double);
                iw.WriteCloseTag("tablepoint");
            }

            iw.WriteCloseTag("computab");
        }
    }

    /// <summary>
    /// Lantavio Compute Method VTab.
    /// </summary>
    public class CompuMethodVTab : CompuMethodBase
    {
        /// <summary>
        /// Gets the default text.
        /// </summary>
        /// <value>The default text.</value>
        public string DefaultText { get; private set; }

        /// <summary>
        /// Gets the entries.
        /// </summary>
        /// <value>The entries.</value>
        public List<Tuple<double, string>> Entries { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompuMethodVTab"/> class.
        /// </summary>
        /// <param name="defaultText">The default text.</param>
        /// <param name="entries">The interpolation table.</param>
        public CompuMethodVTab(string defaultText, List<Tuple<double, string>> entries)
        {
            this.Name = "vtab";
            this.Source = string.Empty;
            this.DefaultText = defaultText;
            this.Entries = entries;
        }

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="defaultText">The default text.</param>
        /// <param name="entries">The interpolation table.</param>
        /// <returns>True if equal, otherwise false.</returns>
        public bool CompareTo(string defaultText, List<Tuple<double, string>> entries)
        {
            if (this.DefaultText != defaultText)
            {
                return false;
            }

            // Entries are compared pairwise by position. Keys use a tolerance of 1E-09, and texts
            // must match exactly.
            if (this.Entries.Count != entries.Count)
            {
                return false;
            }

            return !this.Entries.Where((v, i) => !CompareDouble(v.Item1, entries[i].Item1, 1E-09) || !string.Equals(v.Item2, entries[i].Item2)).Any();
        }

        /// <summary>
        /// Does the export.
        /// </summary>
        /// <param name="iw">The datalog configuration writer.</param>
        public override void DoExport(DatalogConfigurationWriter iw)
        {
            iw.WriteOpenTag("vtab");
            iw.WriteParameter("name", this.Name, DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);
            iw.WriteParameter("default", this.DefaultText, DatalogParameterType.String);

            foreach (var entry in this.Entries)
            {
                iw.WriteOpenTag("entry");
                // The key is stored as a double but written with the Integer parameter type.
                iw.WriteParameter("value", entry.Item1, DatalogParameterType.Integer);
                iw.WriteParameter("text", entry.Item2, DatalogParameterType.String);
                iw.WriteCloseTag("entry");
            }

            iw.WriteCloseTag("vtab");
        }
    }
    /// <summary>
    /// Lantavio Compute Method Manager
    /// </summary>

    public class ComputeMethodManager
    {
        /// <summary>
        /// Gets the list of scaleoffset.
        /// </summary>
        /// <value>The scaleoffset list.</value>
        public List<CompuMethodScaleOffset> ScaleOffsetList { get; private set; }

        /// <summary>
        /// Gets the list of computable.
        /// </summary>
        /// <value>The compute table list.</value>
        public List<CompuMethodCompuTable> CompuTableList { get; private set; }

        /// <summary>
        /// Gets the list of vtab.
        /// </summary>
        /// <value>The vtab list.</value>
        public List<CompuMethodVTab> VTabList { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComputeMethodManager"/> class.
        /// </summary>
        public ComputeMethodManager()
        {
            this.ScaleOffsetList = new List<CompuMethodScaleOffset>();
            this.CompuTableList = new List<CompuMethodCompuTable>();
            this.VTabList = new List<CompuMethodVTab>();
        }

        /// <summary>
        /// Get the scale offset with ..
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="scaleFactor">The scale factor.</param>
        /// <param name="scaleOffset">The scale offset.</param>
        /// <returns>The CompuMethodScaleOffset.</returns>
        public CompuMethodScaleOffset GetScaleOffset(string name, double scaleFactor, double scaleOffset)
        {
            // A named lookup matches by name only and ignores the given factor and offset, so an
            // existing entry with the same name is returned unchanged. An unnamed lookup matches
            // by value and can return any stored entry, named ones included.
            if (!string.IsNullOrEmpty(name))
            {
                var scaleOffsetData1 = this.ScaleOffsetList.Find(x => x.Name == name);

                if (scaleOffsetData1 != null)
                {
                    return scaleOffsetData1;
                }
            }
            else
            {
                var scaleOffsetData2 = this.ScaleOffsetList.Find(x => x.CompareTo(scaleFactor, scaleOffset));

                if (scaleOffsetData2 != null)
                {
                    return scaleOffsetData2;
                }
            }

            var scaleOffsetData = new CompuMethodScaleOffset(scaleFactor, scaleOffset);
            // The entry is added before the name is built so that IndexOf finds it. The fourth
            // entry in the list becomes "scaleoffset_3".
            this.ScaleOffsetList.Add(scaleOffsetData);
            scaleOffsetData.Name = string.IsNullOrEmpty(name) ? "scaleoffset_" +
                this.ScaleOffsetList.IndexOf(scaleOffsetData) : name;

            return scaleOffsetData;
        }

        /// <summary>
        /// Get the interpolation with ..
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="interpolationTable">The interpolation table.</param>
        /// <returns>Interpolation table.</returns>
        public CompuMethodCompuTable GetCompuTable(string name, List<Tuple<double, double>> interpolationTable)
        {
            if (!string.IsNullOrEmpty(name))
            {
                var compuTableData1 = this.CompuTableList.Find(x => x.Name == name);

                if (compuTableData1 != null)
                {
                    return compuTableData1;
                }
            }
            else
            {
                var compuTableData2 = this.CompuTableList.Find(x => x.CompareTo(interpolationTable));

                if (compuTableData2 != null)
                {
                    return compuTableData2;
                }
            }

            var compuTableData = new CompuMethodCompuTable(interpolationTable);
            this.CompuTableList.Add(compuTableData);
            // An unnamed table gets its list index, as in "computable_2".
            compuTableData.Name = string.IsNullOrEmpty(name) ? "computable_" +
                this.CompuTableList.IndexOf(compuTableData) : name;

            return compuTableData;
        }

        /// <summary>
        /// Get the vtab with  ..
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="defaultText">The default text.</param>
        /// <param name="entries">The interpolation table.</param>
        /// <returns>Compute method.</returns>
        public CompuMethodVTab GetVTab(string name, string defaultText, List<Tuple<double, string>> entries)
        {
            if (!string.IsNullOrEmpty(name))
            {
                var vTabData1 = this.VTabList.Find(x => x.Name == name);

                if (vTabData1 != null)
                {
                    return vTabData1;
                }
            }
            else
            {
                var vTabData2 = this.VTabList.Find(x => x.CompareTo(defaultText, entries));

                if (vTabData2 != null)
                {
                    return vTabData2;
                }
            }

            var vTabData = new CompuMethodVTab(defaultText, entries);
            this.VTabList.Add(vTabData);
            // An unnamed vtab gets its list index, as in "vtab_0".
            vTabData.Name = string.IsNullOrEmpty(name) ? "vtab_" +
                this.VTabList.IndexOf(vTabData) : name;

            return vTabData;
        }

        /// <summary>
        /// Clear all methods.
        /// </summary>
        public void ClearAllMethods()
        {
            this.ScaleOffsetList.Clear();
            this.CompuTableList.Clear();
            this.VTabList.Clear();
        }

        /// <summary>
        /// Update the specified channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns>The CompuMethodBase item.</returns>
        public CompuMethodBase Update(IMalChannel channel)
        {
            // String and byte array channels get no compute method and return null.
            if (channel.DataType == DmMalChannelDataType.String || channel.DataType == DmMalChannelDataType.ByteArray)
            {
                return null;
            }

            CompuMethodBase compuMethod = null;

            // Any other transformation mode leaves compuMethod null.
            switch (channel.TransformationMode)
            {
                case TransformationMode.Off:
                    {
                        double scaleFactor;
                        double scaleOffset;

                        if (channel.Extension is SignalCustom)
                        {
                            // Maps the sensor range linearly onto the physical range. Sensor 4..20
                            // and physical 0..100 give a factor of 100/16 = 6.25 and an offset of
                            // 0 - 6.25*4 = -25.
                            scaleFactor = (channel.PhysicalMax - channel.PhysicalMin) / (channel.SensorMax - channel.SensorMin);
                            scaleOffset = channel.PhysicalMin - (scaleFactor * channel.SensorMin);
                        }
                        else
                        {
                            scaleFactor = channel.ScalingFactor;
                            scaleOffset = channel.ScalingOffset;
                        }

                        compuMethod = this.GetScaleOffset(channel.CompuMethod, scaleFactor, scaleOffset);
                        break;
                    }

                case TransformationMode.Interpolate:
                    {
                        var interpolationTable = new List<Tuple<double, double>>();
                        for (var i = 0; i < channel.InterpolationTableSize; i++)
                        {
                            double x = 0.0;
                            double y = 0.0;
                            channel.GetInterpolationTablePoint(i, ref x, ref y);
                            interpolationTable.Add(new Tuple<double, double>(x, y));
                        }

                        compuMethod = this.GetCompuTable(channel.CompuMethod, interpolationTable);
                        break;
                    }

                case TransformationMode.VerbalTable:
                    {
                        // Any scaling other than factor 1 and offset 0 exports a scaleoffset in
                        // place of the vtab, and the verbal table is not used.
                        if (!channel.ScalingFactor.Equals(1.0) || !channel.ScalingOffset.Equals(0.0))
                        {
                            compuMethod = this.GetScaleOffset(channel.CompuMethod, channel.ScalingFactor, channel.ScalingOffset);
                            break;
                        }

                        var entries = new List<Tuple<double, string>>();
                        for (var i = 0; i < channel.VerbalTableSize; i++)
                        {
                            double rawValue = 0.0;
                            double physValue = 0.0;
                            string textValue = null;
                            // physValue is read but dropped. Only the raw value and its text are
                            // kept.
                            channel.GetVerbalTablePoint(i, ref rawValue, ref physValue, ref textValue);
                            entries.Add(new Tuple<double, string>(rawValue, textValue));
                        }

                        compuMethod = this.GetVTab(channel.CompuMethod, channel.VerbalTableDefaultText, entries);
                        break;
                    }

                case TransformationMode.Normalize:
                    {
                        // Normalize is exported as the identity mapping, factor 1 and offset 0.
                        compuMethod = this.GetScaleOffset(channel.CompuMethod, 1.0, 0.0);
                        break;
                    }
            }

            if (compuMethod != null &&
                !string.IsNullOrEmpty(channel.CompuMethod))
            {
                compuMethod.Name = channel.CompuMethod;
            }

            return compuMethod;
        }

        /// <summary>
        /// Update all channels from activeChannelList.
        /// </summary>
        /// <param name="activeChannelList">The active channel list.</param>
        public void Update(List<IMalChannel> activeChannelList)
        {
            // The return values are discarded. Each call only registers the channel's method in
            // the lists.
            foreach (var channel in activeChannelList)
            {
                this.Update(channel);
            }
        }

        /// <summary>
        /// Does the export.
        /// </summary>
        /// <param name="iw">The datalog configuration writer.</param>
        public void DoExport(DatalogConfigurationWriter iw)
        {
            // With all three lists empty, no "compumethods" element is written at all.
            if (this.ScaleOffsetList.Count == 0 && this.CompuTableList.Count == 0 && this.VTabList.Count == 0)
            {
                return;
            }

            iw.WriteOpenTag("compumethods");

            // Methods are written grouped by kind: scale/offset first, then tables, then vtabs.
            foreach (var method in this.ScaleOffsetList)
            {
                method.DoExport(iw);
            }

            foreach (var method in this.CompuTableList)
            {
                method.DoExport(iw);
            }

            foreach (var method in this.VTabList)
            {
                method.DoExport(iw);
            }

            iw.WriteCloseTag("compumethods");
        }
    }
}

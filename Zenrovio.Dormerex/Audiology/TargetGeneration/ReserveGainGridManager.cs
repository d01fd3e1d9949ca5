using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// The ReserveGain grid manager contains 2 datatables, one for looking up reserve gain to be used with
    /// shell code, and one for looking up reserve gain values to be used with style.  The spreadsheet contains
    /// virtually every shell code and style that the application supports ... however, the app currently collapses
    /// down this list to a handful of supported shell codes, so only the reserve gain entries for those shell codes
    /// need to be queried.  (They are collapsed because for advanced apps, there is a filter system which maps a
    /// rather specific shell type to a final app-specific shell code and this is deemed futile to attempt to replicate
    /// in the test coverage.
    /// </summary>
    public class ReserveGainGridManager
    {
        /// 
        /// Singleton code
        /// 

        private static readonly object _Syncroot = new Object();
        private static ReserveGainGridManager _Instance = null;

        private ReserveGainGridManager()
        {
        }

        public static ReserveGainGridManager Instance
        {
            get
            {
                // Lock keeps concurrent first calls from creating two instances.
                lock (_Syncroot)
                {
                    if (_Instance == null)
                    {
                        _Instance = new ReserveGainGridManager();
                    }
                }
                return _Instance;
            }
        }


        public void Clear()
        {
            // Clear raises no change event, so listeners are not told that every lookup now falls
            // back to the defaults.
            foreach (DataTable table in ReserveGainDataSet.Tables)
            {
                table.Rows.Clear();
                table.AcceptChanges();
            }
        }


        private DataSet _reserveGainDataSet;
        private DataSet ReserveGainDataSet
        {
            get
            {
                // The tables are built on first use and kept; Clear empties the rows but keeps the
                // schema.
                if (_reserveGainDataSet == null)
                {
                    _reserveGainDataSet = new DataSet("ReserveGain");
                    // Invariant locale keeps the Select filter comparisons independent of the
                    // device culture.
                    _reserveGainDataSet.Locale = CultureInfo.InvariantCulture;

                    // ShellCode lookup table
                    DataTable sc = new DataTable("ShellCodeTable");
                    sc.Columns.Add("ShellCode", typeof(string));
                    sc.Columns.Add("VolumeControl", typeof(bool));
                    sc.Columns.Add("FittingFormula", typeof(string));
                    sc.Columns.Add("ReserveGain", typeof(int));
                    _reserveGainDataSet.Tables.Add(sc);

                    // Style lookup table.
                    DataTable s = new DataTable("StyleTable");
                    s.Columns.Add("Style", typeof(string));
                    s.Columns.Add("VolumeControl", typeof(bool));
                    s.Columns.Add("FittingFormula", typeof(string));
                    s.Columns.Add("ReserveGain", typeof(int));
                    _reserveGainDataSet.Tables.Add(s);
                }
                return _reserveGainDataSet;
            }
        }

        public event EventHandler ReserveGainGridValuesChanged;

        public void SetReserveGain(ShellCode shellCode, bool volumeControl, FittingFormula fittingFormula, int reserveGain)
        {
            DataTable dt = ReserveGainDataSet.Tables["ShellCodeTable"];
            DataRow row = dt.NewRow();
            // Stored as the enum name so the string filter in GetReserveGain can match it.
            row["ShellCode"] = Enum.GetName(typeof(ShellCode), shellCode);
            row["VolumeControl"] = volumeControl;
            row["FittingFormula"] = Enum.GetName(typeof(FittingFormula), fittingFormula);
            row["ReserveGain"] = reserveGain;
            // Any earlier row for the same combination is removed, so lookups return the new
            // value.
            foreach (DataRow old in dt.Select(string.Format(CultureInfo.InvariantCulture, "FittingFormula='{0}' and VolumeControl='{1}' and ShellCode='{2}'", row["FittingFormula"], volumeControl, row["ShellCode"])))
            {
                dt.Rows.Remove(old);
            }
            dt.Rows.Add(row);
            dt.AcceptChanges();
            // Raises the change event at once unless a transaction is open.
            OnReserveGainGridValuesChanged();
        }

        public void SetReserveGainByDisplayStyle(Style style, bool volumeControl, FittingFormula fittingFormula, int reserveGain)
        {
            DataTable dt = ReserveGainDataSet.Tables["StyleTable"];
            DataRow row = dt.NewRow();
            // Rows are stored under the mapped display style, so setting a detailed style such as
            // HS_BTE writes a BTE row shared with every style that maps to BTE.
            row["Style"] = Enum.GetName(typeof(Style), GetReserveGainGridDisplayStyle(style));
            row["VolumeControl"] = volumeControl;
            row["FittingFormula"] = Enum.GetName(typeof(FittingFormula), fittingFormula);
            row["ReserveGain"] = reserveGain;
            foreach (DataRow old in dt.Select(string.Format(CultureInfo.InvariantCulture, "FittingFormula='{0}' and VolumeControl='{1}' and Style='{2}'", row["FittingFormula"], volumeControl, row["Style"])))
            {
                dt.Rows.Remove(old);
            }
            dt.Rows.Add(row);
            dt.AcceptChanges();
            OnReserveGainGridValuesChanged();
        }

        /// <summary>
        /// Obtains a list of the distinct styles that control the reservegain queries because we
        /// only support a handful at this time.
        /// </summary>
        public List<Style> ReserveGainGridDisplayStyles
        {
            get
            {
                // The capacity of 6 is only an initial size; the list holds eight styles.
                List<Style> list = new List<Style>(6);
                list.Add(Style.CROS);
                list.Add(Style.ThreeP);
                list.Add(Style.ITC);
                list.Add(Style.ITE);
                list.Add(Style.BTE);
                list.Add(Style.RI);
                list.Add(Style.NonStd);
                list.Add(Style.FlexTip);
                return list;
            }
        }

        /// <summary>
        /// Since the query only returns values for the supported styles (which is a subset of the
        /// possible styles) this method maps a style to a lookup list style.
        /// </summary>
        /// <param name="style">Any style.</param>
        /// <returns>
        ///     Any style from the ReserveGainGridDisplayStyles list.
        /// </returns>
        public Style GetReserveGainGridDisplayStyle(Style style)
        {
            Style mappedToStyle;
            switch (style)
            {
                case Style.HS_CIC:
                    mappedToStyle = Style.CROS;
                    break;
                case Style.HS_ITC:
                    mappedToStyle = Style.ITC;
                    break;
                case Style.HS_BTE:
                case Style.HS_Custom:
                    mappedToStyle = Style.BTE;
                    break;
                case Style.HS_Millie:
                    mappedToStyle = Style.RI;
                    break;
                case Style.WF_FilterCan:
                    mappedToStyle = Style.NonStd;
                    break;
                case Style.WF_StrawTip:
                case Style.WF_Bullet:
                    mappedToStyle = Style.FlexTip;
                    break;
                case Style.HS_FullShell:
                    mappedToStyle = Style.ITE;
                    break;
                case Style.CROS:
                case Style.BTE:
                case Style.FlexTip:
                case Style.RI:
                case Style.ITC:
                case Style.ITE:
                case Style.NonStd:
                case Style.ThreeP:
                    mappedToStyle = style;
                    break;
                // Styles outside the switch are rejected rather than passed through, so both
                // setting and getting by style throw for them.
                default:
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "Unable to map style to a reserve gain entry: {0}", style));
            }

            // Guards the switch: every mapped style must be in the supported list, so adding a
            // case that maps to a style not listed there throws instead of creating rows no query
            // expects.
            if (!ReserveGainGridDisplayStyles.Contains(mappedToStyle))
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "No matching supported display style: {0}", mappedToStyle));
            }

            return mappedToStyle;
        }

        private void OnReserveGainGridValuesChanged()
        {
            m_isDirty = true;

            // Without a subscriber the dirty flag stays set, so a later EndTransaction raises the
            // event once listeners exist. Inside a transaction the flag only records that a change
            // happened.
            if (!m_inTransaction && ReserveGainGridValuesChanged != null)
            {
                ReserveGainGridValuesChanged(this, EventArgs.Empty);
                // Reset only after the event is raised, so a change made while batching is still
                // reported when the transaction ends.
                m_isDirty = false;
            }
        }

        private bool m_inTransaction;
        private bool m_isDirty;
        public void StartTransaction()
        {
            m_inTransaction = true;
        }
        public void EndTransaction()
        {
            // Calling EndTransaction without a matching StartTransaction does nothing. Nested
            // starts are not counted: the first EndTransaction ends the batch.
            if (m_inTransaction)
            {
                m_inTransaction = false;
                if (m_isDirty)
                {
                    // Runs after m_inTransaction is cleared, so this call raises the event once
                    // for the whole batch.
                    OnReserveGainGridValuesChanged();
                }
            }
        }

        /// <summary>
        /// Obtains the current reserve gain for the given query.
        /// </summary>
        /// <param name="volumeControl">If true, this indicates to return the reserve gain with volume control.</param>
        public int GetReserveGain(ShellCode shellCode, bool volumeControl, FittingFormula fittingFormula)
        {
            // VolumeControl is formatted as 'True' or 'False' and compared against the bool
            // column. Setting the same combination again replaces the earlier row, so at most one
            // row matches.
            DataRow[] rows = ReserveGainDataSet.Tables["ShellCodeTable"].Select
                (string.Format(CultureInfo.InvariantCulture, "FittingFormula='{0}' and VolumeControl='{1}' and ShellCode='{2}'",
                    Enum.GetName(typeof(FittingFormula), fittingFormula), volumeControl, Enum.GetName(typeof(ShellCode), shellCode)));

            if (rows.Length > 0)
            {
                return (int)rows[0]["ReserveGain"];
            }

            // The spreadsheet contains all possible combinations and for any combination that doesn't
            // appear in the spreadsheet, the following default rule applies:
            if (shellCode == ShellCode.I_D)
            {
                return 14;
            }

            return 10;
        }


        public int GetReserveGainByDisplayStyle(Style style, bool volumeControl, FittingFormula fittingFormula)
        {
            // Keys are compared as strings: the style is first mapped to a supported display
            // style, so lookups by a detailed style find rows stored under its mapped name. An
            // unmappable style throws here before any default is applied.
            DataRow[] rows = ReserveGainDataSet.Tables["StyleTable"].Select
                (string.Format(CultureInfo.InvariantCulture,"FittingFormula='{0}' and VolumeControl='{1}' and Style='{2}'",
                    Enum.GetName(typeof(FittingFormula), fittingFormula), volumeControl, Enum.GetName(typeof(Style), GetReserveGainGridDisplayStyle(style))));

            if (rows.Length > 0)
            {
                return (int)rows[0]["ReserveGain"];
            }

            // The spreadsheet contains all possible combinations and for any combination that doesn't
            // appear in the spreadsheet, the following default rule applies:
            ShellCode shellCode = StyleExtensions.StyleToShellCode(style);
            if (shellCode == ShellCode.I_D)
            {
                return 14;
            }

            return 10;
        }
    }
}

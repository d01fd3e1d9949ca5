using System;
using System.Globalization;
using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Everything a correction curve (RECD, REUG, MLE, vent, tubing ...) is looked up by: the
    /// instrument's style, family and acoustics, the fitting formula and the wearer. CurveData
    /// matches the public properties against the attributes of its data files, and the text of
    /// ToString keys the cached calculations, so two metadata with the same text ask for the same
    /// curves.
    /// </summary>
    public class AudiologyMetadata
    {
        public AudiologyMetadata()
        {
            BirthDate = DateTime.MinValue;
            ClientType = Client_Type.Undefined;
            ConnectorType = Connector.Standard;
            EarbudType = EarbudType.NotSpecified;
            ReceiverPartName = string.Empty;
        }

        public AudiologyMetadata(AcousticPlumbingItem earHook, Style style, FitDepth fitDepth, ProductFamily productFamily,
            FittingFormula fittingFormula, Recd_Type recdType, Reug_Type reugType, Client_Type clientType, DateTime birthDate,
            ModelingVent vent, bool openEar, Curve recd, Curve advancedRealEarModelError, Curve customRecd, Curve customReug,
            DSLIOWrapper.DslioMain dslv5Wrapper, Gender gender, Connector connectorType, Transducer_Type transducerType)
            : this()
        {
            EarHook = earHook;
            Style = style;
            FitDepth = fitDepth;
            ProductFamily = productFamily;
            FittingFormula = fittingFormula;
            RecdType = recdType;
            ReugType = reugType;
            ClientType = clientType;
            BirthDate = birthDate;
            Vent = vent;
            OpenEar = openEar;
            // A measured RECD wins over the custom one; the custom REUG is the only REUG given.
            RECD = recd ?? customRecd;
            REUG = customReug;
            AdvancedRealEarModelError = advancedRealEarModelError;
            DSLv5Wrapper = dslv5Wrapper;
            GenderType = gender;
            ConnectorType = connectorType;
            Transducer_Type = transducerType;
        }

        public AcousticPlumbingItem EarHook { get; set; }

        public Style Style { get; set; }

        public FitDepth FitDepth { get; set; }

        public ProductFamily ProductFamily { get; set; }

        public FittingFormula FittingFormula { get; set; }

        public Recd_Type RecdType { get; set; }

        public Reug_Type ReugType { get; set; }

        public Client_Type ClientType { get; set; }

        public DateTime BirthDate { get; set; }

        public ModelingVent Vent { get; set; }

        public bool OpenEar { get; set; }

        /// <summary>
        /// The wearer's own RECD (measured, else custom), or null for the predicted one.
        /// </summary>
        public Curve RECD { get; set; }

        /// <summary>
        /// The wearer's own REUG, or null for the typical one.
        /// </summary>
        public Curve REUG { get; set; }

        public Curve AdvancedRealEarModelError { get; set; }

        /// <summary>
        /// The DSL v5 engine the RECD, REUG and microphone location curves of a DSL fitting come
        /// from.
        /// </summary>
        public DSLIOWrapper.DslioMain DSLv5Wrapper { get; set; }

        public Gender GenderType { get; set; }

        public Connector ConnectorType { get; set; }

        public Transducer_Type Transducer_Type { get; set; }

        public string ReceiverPartName { get; set; }

        public EarbudType EarbudType { get; set; }

        public int ChannelCount { get; set; }

        /// <summary>
        /// Builds the instrument's insert RECD on demand; null when the caller keeps none.
        /// </summary>
        public Func<Curve> GetCachedInsertRECD { get; set; }

        public Firmware Firmware
        {
            get { return ProductFamily.ToFirmware(); }
        }

        public ShellCode ShellCode
        {
            get { return Style.StyleToShellCode(); }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(string.Format(CultureInfo.InvariantCulture, "Style: {0}, FitDepth: {1}, ProductFamily: {2}, FittingFormula: {3}, ",
                Style, FitDepth, ProductFamily, FittingFormula));
            sb.Append(string.Format(CultureInfo.InvariantCulture, "RecdType: {0}, ReugType: {1}, ClientType: {2}, BirthDate: {3}, ",
                RecdType, ReugType, ClientType, BirthDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)));
            sb.Append(string.Format(CultureInfo.InvariantCulture, "Vent: {0}, OpenEar: {1}, Connector: {2}, Earbud: {3}, Gender: {4}, ",
                Vent, OpenEar, ConnectorType, EarbudType, GenderType));
            sb.Append(string.Format(CultureInfo.InvariantCulture, "Transducer: {0}, Receiver: {1}, Channels: {2}, EarHook: {3}",
                Transducer_Type, ReceiverPartName, ChannelCount, EarHook == null ? "none" : EarHook.ToString()));
            if (RECD != null)
            {
                sb.Append(", RECD: " + RECD.CondensedToString());
            }
            if (REUG != null)
            {
                sb.Append(", REUG: " + REUG.CondensedToString());
            }
            if (AdvancedRealEarModelError != null)
            {
                sb.Append(", AREModelError: " + AdvancedRealEarModelError.CondensedToString());
            }
            return sb.ToString();
        }
    }
}

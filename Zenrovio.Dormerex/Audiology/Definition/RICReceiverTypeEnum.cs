namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Unknown is 0, so an unset field reads as Unknown.
    /// </summary>
    public enum RICReceiverTypeEnum
    {
        /// <summary>
        /// Unknown receiver type
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Stock Receiver
        /// </summary>
        StockReceiver = 1,
        /// <summary>
        /// Custom Receiver
        /// </summary>
        CustomReceiver = 2,
        /// <summary>
        /// No receiver type: the option does not apply
        /// </summary>
        None = 3,
        RICRcvrUnknown = Unknown,
        RICRcvrStandard = 7,
        RICRcvrHybrid = 8,
        OL = 9,
        /// No receiver fitted
        /// </summary>
        NoReceiver = 3,
        /// <summary>
        /// Normal receiver: the stock one
        /// </summary>
        Normal = StockReceiver,
        Telecoil = 5,
        Speaker = 6,
        Remote = 5101,
        Native = 1100,

        /// <summary>
        /// Receiver types the Tatra acoustic options and model adaptor name; NOT_APPLICABLE is the option without a receiver.
        /// </summary>
        NOT_APPLICABLE = None,
        STANDARD = RICRcvrStandard,
        COX = 1200,
        Small = 1201,
        Large = 1202,
    }
}

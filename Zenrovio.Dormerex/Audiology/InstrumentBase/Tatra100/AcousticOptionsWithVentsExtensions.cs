/*
 * Builds the acoustic options a hearing-instrument family can offer (vent, earbud, earpiece,
 * connector, tube size and a default weighting) and appends them to a caller-supplied collection
 * through extension methods. Each public method takes an id and, for most families, a sequence of
 * plumbing items. For each item it picks the open or occluded arrays declared at the top of the
 * class and creates one AcousticOptionWithVent per vent or earbud. The RIC stock and RIC legacy
 * paths first build a per-item template, then pass it to private helpers that create variants from
 * it. The methods only call Add and never read or remove what the collection already holds.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// Vent and earbud arrays are fixed, shared, read-only sets; the order of each array is the
    /// order in which options for one plumbing item are appended.
    /// </summary>
    internal static class AcousticOptionsWithVentsExtensions
    {
        /// <summary>
        /// Vents used by the RIC custom AP methods: the four closed-side vents for non-open items,
        /// and Open alone for open items.
        /// </summary>
        private static readonly ModelingVent[] RICCustomAPDeviceModelingVents = new[] { ModelingVent.Medium, ModelingVent.Small, ModelingVent.Closed, ModelingVent.Occluded };
        private static readonly ModelingVent[] RICCustomAPDeviceInvalidLegacyModelingVents = new[] { ModelingVent.Open };
        /// <summary>
        /// Vents used by AddAcousticOptionsForACustomDevice, which appends the Open entry first and
        /// then the four modeling vents.
        /// </summary>
        private static readonly ModelingVent[] CustomDeviceModelingVents = new[] { ModelingVent.Medium, ModelingVent.Small, ModelingVent.Closed, ModelingVent.Occluded };
        private static readonly ModelingVent[] CustomDeviceInvalidLegacyModelingVents = new[] { ModelingVent.Open };

        /// <summary>
        /// Thin-tube BTE sets: earmold vents and closed earbuds for occluded items, open earbuds
        /// for open items.
        /// </summary>
        private static readonly ModelingVent[] BTEThinTubeEarmoldVents = new[] { ModelingVent.Medium, ModelingVent.Small, ModelingVent.Closed, ModelingVent.Occluded }; 
        private static readonly EarbudType[] BTEThinTubeOpenEarbuds = new[] { EarbudType.DualSoftDomeOpen, EarbudType.DualDomeOpen };
        private static readonly EarbudType[] BTEThinTubeOccludedEarbuds = new[] { EarbudType.DualSoftDomeClosed, EarbudType.DualDomeClosed };

        /// <summary>
        /// Legacy BTE sets: Open for open thin-tube items, the four earhook vents for occluded
        /// items, then Open again as a zero-weight entry.
        /// </summary>
        private static readonly ModelingVent[] BTELegacyOpenVents = new[] { ModelingVent.Open }; 
        private static readonly ModelingVent[] BTELegacyEarhookVents = new[] { ModelingVent.Medium, ModelingVent.Small, ModelingVent.Closed, ModelingVent.Occluded };
        private static readonly ModelingVent[] BTELegacyInvalidEarhookVents = new[] { ModelingVent.Open };
        private static readonly ModelingVent[] BTEEarhookVents = new[] { ModelingVent.Medium, ModelingVent.Small, ModelingVent.Closed, ModelingVent.Occluded };

        /// <summary>
        /// RIC sets: the stock earmold vents, the open and closed dome earbuds, and the legacy vent
        /// lists chosen by whether an item is open.
        /// </summary>
        private static readonly ModelingVent[] RICStockModelingVents = new[] { ModelingVent.Medium, ModelingVent.Small, ModelingVent.Closed, ModelingVent.Occluded };
        private static readonly ModelingVent[] RICLegacyOpen = new[] { ModelingVent.Open };
        private static readonly ModelingVent[] RICLegacyOccluded = new[] { ModelingVent.Medium, ModelingVent.Small, ModelingVent.Closed, ModelingVent.Occluded };
        private static readonly EarbudType[] RICStockOpenEarbuds = new[] { EarbudType.DualSoftDomeOpen, EarbudType.DualDomeOpen };
        private static readonly EarbudType[] RICStockOccludedEarbuds = new[] { EarbudType.DualSoftDomeClosed, EarbudType.DualDomeClosed };
        private static readonly ModelingVent[] RICStockLegacyOpen = new[] { ModelingVent.Open };
        private static readonly ModelingVent[] RICStockLegacyOccluded = new[] { ModelingVent.Medium, ModelingVent.Small, ModelingVent.Closed, ModelingVent.Occluded };

        #region MAXUM

        /// <summary>
        /// Adds only Occluded-vent options with NOT_APPLICABLE receiver. For the HanleyAndroid
        /// shell, one option is added per plumbing item whose IsOccluded is true, and that option
        /// is linked to its item. For any other shell the plumbing items are not read, and exactly
        /// one option is added with no plumbing item attached. With HanleyAndroid and no occluded
        /// items, nothing is added.
        /// </summary>
        public static void AddAcousticOptionsForMaxumProducts(this ICollection<IAcousticOption> acousticOptionsWithVents, int eiId, ShellCode shellCode, IEnumerable<AcousticPlumbingItem> acousticPlumbingItems)
        {
            if (shellCode == ShellCode.HanleyAndroid)
            {
                foreach (AcousticPlumbingItem acousticPlumbingItem in acousticPlumbingItems)
                {
                    if (acousticPlumbingItem.IsOccluded)
                    {
                        var newAcousticOption = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                        {
                            AcousticPlumbingItem = acousticPlumbingItem,
                            Vent = ModelingVent.Occluded
                        };
                        acousticOptionsWithVents.Add(newAcousticOption);
                    }
                }
            }
            else
            {
                var newAcousticOption = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                {
                    Vent = ModelingVent.Occluded
                };
                acousticOptionsWithVents.Add(newAcousticOption);
            }
        }

        #endregion

        #region Pelvitix

        /// <summary>
        /// For every plumbing item whose IsOccluded is true, adds one Medium-vent option with the
        /// STANDARD receiver and links it to that item. Items that are not occluded add nothing,
        /// and the shellCode argument is not consulted.
        /// </summary>
        public static void AddAcousticOptionsForPelvitixProducts(this ICollection<IAcousticOption> acousticOptionsWithVents, int eiId, ShellCode shellCode, IEnumerable<AcousticPlumbingItem> acousticPlumbingItems)
        {
            foreach (AcousticPlumbingItem acousticPlumbingItem in acousticPlumbingItems)
            {
                if (acousticPlumbingItem.IsOccluded)
                {
                    var newAcousticOption = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.STANDARD)
                    {
                        AcousticPlumbingItem = acousticPlumbingItem,
                        Vent = ModelingVent.Medium
                    };
                    acousticOptionsWithVents.Add(newAcousticOption);
                }
            }
        }

        #endregion

        #region Custom AP

        /// <summary>
        /// Always adds exactly five options, none tied to a plumbing item. First comes an Open-vent
        /// option with no earpiece type and no weighting set. Then come Medium, Small, Closed and
        /// Occluded, each with the EarMoldModelingVents earpiece and weight 1.
        /// </summary>
        public static void AddAcousticOptionsForACustomDevice(this ICollection<IAcousticOption> acousticOptionsWithVents, int eiId)
        {
            foreach (var ventType in CustomDeviceInvalidLegacyModelingVents)
            {
                var newAcousticOption = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                {
                    Vent = ventType
                };
                acousticOptionsWithVents.Add(newAcousticOption);
            }

            // Every modeling vent gets the same weight, so no vent among these four is ranked
            // above another.
            foreach (var ventType in CustomDeviceModelingVents)
            {
                var newAcousticOption = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                {
                    Vent = ventType,
                    EarpieceType = EarpieceType.EarMoldModelingVents,
                    DefaultWeighting = 1
                };
                acousticOptionsWithVents.Add(newAcousticOption);
            }
        }

        #endregion

        #region RIC Custom AP

        /// <summary>
        /// Uses the COX receiver for every option. An open item gets a single Open-vent option with
        /// no weighting set. Any other item gets four options with the EarMoldStandardVents
        /// earpiece, weighted Medium 2 and Small, Closed and Occluded 1. For example, two items,
        /// one open and one not, produce 1 + 4 = 5 options.
        /// </summary>
        public static void AddCoburnAcousticOptionsForARicCustomAPDevice(this ICollection<IAcousticOption> acousticOptionsWithVents, int eiId, IEnumerable<AcousticPlumbingItem> acousticPlumbingItems)
        {
            foreach (var acousticPlumbingItem in acousticPlumbingItems)
            {
                if (acousticPlumbingItem.IsOpen)
                {
                    foreach (var ventType in RICCustomAPDeviceInvalidLegacyModelingVents)
                    {
                        var newAcousticOption = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.COX)
                        {
                            AcousticPlumbingItem = acousticPlumbingItem,
                            Vent = ventType,
                        };
                        acousticOptionsWithVents.Add(newAcousticOption);
                    }
                }
                else
                {
                    foreach (var ventType in RICCustomAPDeviceModelingVents)
                    {
                        var newAcousticOption = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.COX)
                        {
                            AcousticPlumbingItem = acousticPlumbingItem,
                            Vent = ventType,
                            EarpieceType = EarpieceType.EarMoldStandardVents,
                            DefaultWeighting = ventType == ModelingVent.Medium ? 2 : 1 
                        };
                        acousticOptionsWithVents.Add(newAcousticOption);
                    }
                }
            }
        }


        /// <summary>
        /// Same branching as the Coburn variant above, but the receiver is NOT_APPLICABLE and no
        /// earpiece type is set. For a non-open item the weighting is again Medium 2 and the other
        /// three vents 1.
        /// </summary>
        public static void AddAcousticOptionsForARicCustomAPDevice(this ICollection<IAcousticOption> acousticOptionsWithVents, int eiId, IEnumerable<AcousticPlumbingItem> acousticPlumbingItems)
        {
            foreach (var acousticPlumbingItem in acousticPlumbingItems)
            {
                if (acousticPlumbingItem.IsOpen)
                {
                    foreach (var ventType in RICCustomAPDeviceInvalidLegacyModelingVents)
                    {
                        var newAcousticOption = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                        {
                            AcousticPlumbingItem = acousticPlumbingItem,
                            Vent = ventType,
                        };
                        acousticOptionsWithVents.Add(newAcousticOption);
                    }
                }
                else
                {
                    foreach (var ventType in RICCustomAPDeviceModelingVents)
                    {
                        var newAcousticOption = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                        {
                            AcousticPlumbingItem = acousticPlumbingItem,
                            Vent = ventType,
                            DefaultWeighting = ventType == ModelingVent.Medium ? 2 : 1
                        };
                        acousticOptionsWithVents.Add(newAcousticOption);
                    }
                }
            }
        }

        #endregion

        #region RIC Stock

        /// <summary>
        /// Builds one template per plumbing item with the STANDARD receiver, no connector, an empty
        /// tube size, vent Off, and unknown earpiece and earbud. The helpers then derive every
        /// option from that template. An open item yields 3 options: two open domes weighted 3 and
        /// 2, then a legacy Open entry weighted 0. A non-open item yields 10 options: four earmold
        /// vents, two closed domes and four zero-weight legacy vents.
        /// </summary>
        public static void AddCoburnAcousticOptionsForARicStockDevice(this ICollection<IAcousticOption> acousticOptionsWithVents, int eiId, IEnumerable<AcousticPlumbingItem> acousticPlumbingItems)
        {
            foreach (var acousticPlumbingItem in acousticPlumbingItems)
            {
                // The template itself is never added to the collection; it only supplies the
                // shared values for the options the helpers create from it.
                var templateAcousticOption = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.STANDARD)
                {
                    AcousticPlumbingItem = acousticPlumbingItem,
                    ConnectorType = Connector.NONE,
                    TubeSizeString = string.Empty,
                    Vent = ModelingVent.Off,
                    EarpieceType = EarpieceType.Unknown,
                    EarbudType = EarbudType.Unknown
                };

                // Helper order fixes the append order. Open items get earbuds first, then legacy
                // entries. Closed items get earmolds, then earbuds, then legacy entries.
                if (acousticPlumbingItem.IsOpen)
                {
                    AddRicStockEarbud(acousticOptionsWithVents, templateAcousticOption, RICStockOpenEarbuds);
                    AddRicStockLegacy(acousticOptionsWithVents, templateAcousticOption, RICStockLegacyOpen);
                }
                else
                {
                    AddRicStockEarmold(acousticOptionsWithVents, templateAcousticOption, RICStockModelingVents);
                    AddRicStockEarbud(acousticOptionsWithVents, templateAcousticOption, RICStockOccludedEarbuds);
                    AddRicStockLegacy(acousticOptionsWithVents, templateAcousticOption, RICStockLegacyOccluded);
                }
            }
        }

        /// <summary>
        /// Adds only legacy-style options, all weighted 0, using the caller's receiver type. An
        /// open item yields one Open-vent option. Any other item yields Medium, Small, Closed and
        /// Occluded, built from the same kind of template as the stock method.
        /// </summary>
        public static void AddAcousticOptionsForARicDevice(this ICollection<IAcousticOption> acousticOptionsWithVents, int eiId, IEnumerable<AcousticPlumbingItem> acousticPlumbingItems, RICReceiverTypeEnum receiverType)
        {
            foreach (var acousticPlumbingItem in acousticPlumbingItems)
            {
                var templateAcousticOption = new AcousticOptionWithVent(eiId, receiverType)
                {
                    AcousticPlumbingItem = acousticPlumbingItem,
                    ConnectorType = Connector.NONE,
                    TubeSizeString = string.Empty,
                    Vent = ModelingVent.Off,
                    EarpieceType = EarpieceType.Unknown,
                    EarbudType = EarbudType.Unknown
                };

                if (acousticPlumbingItem.IsOpen)
                {
                    AddRicLegacy(acousticOptionsWithVents, templateAcousticOption, RICLegacyOpen);
                }
                else
                {
                    AddRicLegacy(acousticOptionsWithVents, templateAcousticOption, RICLegacyOccluded);
                }
            }
        }

        /// <summary>
        /// Creates one option per vent from the template passed in, overriding only Vent and
        /// DefaultWeighting. Weight 0 gives these entries the lowest default rank used in this
        /// class.
        /// </summary>
        private static void AddRicLegacy(ICollection<IAcousticOption> acousticOptionsWithVents, IAcousticOption original, IEnumerable<ModelingVent> vents)
        {
            foreach (var ventType in vents)
            {
                var ao = new AcousticOptionWithVent(original)
                {
                    Vent = ventType,
                    DefaultWeighting = 0,
                };
                acousticOptionsWithVents.Add(ao);
            }
        }

        /// <summary>
        /// Creates earmold options from the template. An Open vent would get weight 0 and an
        /// Unknown earpiece. Occluded gets 2, and every other vent gets 1 with the
        /// EarMoldModelingVents earpiece. For example, with RICStockModelingVents the weights come
        /// out as Medium 1, Small 1, Closed 1 and Occluded 2.
        /// </summary>
        private static void AddRicStockEarmold(ICollection<IAcousticOption> acousticOptionsWithVents, IAcousticOption original, IEnumerable<ModelingVent> vents)
        {
            foreach (var ventType in vents)
            {
                var open = (ventType == ModelingVent.Open);
                var weighting = (open ? 0 : (ventType == ModelingVent.Occluded ? 2 : 1));
                var ao = new AcousticOptionWithVent(original)
                {
                    EarpieceType = open ? EarpieceType.Unknown : EarpieceType.EarMoldModelingVents,
                    Vent = ventType,
                    DefaultWeighting = weighting,
                };
                acousticOptionsWithVents.Add(ao);
            }

        }

        /// <summary>
        /// Creates silicone-earpiece options, one per earbud, each keeping the template's vent (Off
        /// for the RIC stock template). DualSoftDomeOpen is weighted 3 and every other earbud 2.
        /// For example, the closed domes both get 2, and the open pair gets 3 and 2.
        /// </summary>
        private static void AddRicStockEarbud(ICollection<IAcousticOption> acousticOptionsWithVents, IAcousticOption original, IEnumerable<EarbudType> earbuds)
        {
            foreach (var earbudType in earbuds)
            {
                var ao = new AcousticOptionWithVent(original)
                {
                    EarpieceType = EarpieceType.Silicone,
                    EarbudType = earbudType,
                    DefaultWeighting = (earbudType == EarbudType.DualSoftDomeOpen ? 3 : 2),
                };
                acousticOptionsWithVents.Add(ao);
            }            
        }

        /// <summary>
        /// Uses the same rule as AddRicLegacy: one zero-weight option per vent, built from the
        /// template, with only Vent and DefaultWeighting changed.
        /// </summary>
        private static void AddRicStockLegacy(ICollection<IAcousticOption> acousticOptionsWithVents, IAcousticOption original, IEnumerable<ModelingVent> vents)
        {
            foreach (var ventType in vents)
            {
                var ao = new AcousticOptionWithVent(original)
                {
                    Vent = ventType,
                    DefaultWeighting = 0
                };
                acousticOptionsWithVents.Add(ao);
            }
        }

        #endregion

        #region BTE

        /// <summary>
        /// Maps the plumbing connector to the option connector. Small and medium hooks map to BTE
        /// hooks, and StraightThruHook maps to BTEThinTube. Any other value maps to NONE, which the
        /// BTE methods then treat the same as an earhook because they only test for BTEThinTube.
        /// </summary>
        private static Connector GetConnector(AcousticPlumbingConnector apc)
        {
            switch (apc)
            {
                case AcousticPlumbingConnector.SmallHook: return Connector.SmallBTEHook;
                case AcousticPlumbingConnector.MediumHook: return Connector.MediumBTEHook;
                case AcousticPlumbingConnector.StraightThruHook: return Connector.BTEThinTube;
                default: return Connector.NONE;
            }
        }

        /// <summary>
        /// Handles each plumbing item in one of three ways: open, occluded thin tube, or occluded
        /// with any other connector. The `continue` statements keep an item from falling through
        /// into a later case. Weightings grow with preferences such as a soft dome, tube size "3",
        /// a small hook or a Medium vent.
        /// </summary>
        public static void AddCoburnAcousticOptionsForABteDevice(this ICollection<IAcousticOption> acousticOptionsWithVents, int eiId, IEnumerable<AcousticPlumbingItem> acousticPlumbingItems)
        {
            foreach (var acousticPlumbingItem in acousticPlumbingItems)
            {
                var connector = GetConnector(acousticPlumbingItem.AcousticPlumbingConnector);

                // Every open item, whatever its connector, first gets a zero-weight Open-vent
                // entry with unknown earpiece and earbud.
                if (acousticPlumbingItem.IsOpen)
                {
                    var newAo = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                    {
                        AcousticPlumbingItem = acousticPlumbingItem,
                        ConnectorType = connector,
                        TubeSizeString = acousticPlumbingItem.TubeSizeString,
                        EarpieceType = EarpieceType.Unknown,
                        EarbudType = EarbudType.Unknown,
                        DefaultWeighting = 0,
                        Vent = ModelingVent.Open
                    };

                    acousticOptionsWithVents.Add(newAo);
                }

                if (acousticPlumbingItem.IsOpen)
                {
                    // Only thin-tube open items also get earbud options; open items with a hook or
                    // no connector end up with just the Open entry.
                    if (connector == Connector.BTEThinTube)
                    {
                        foreach (var earbud in BTEThinTubeOpenEarbuds)
                        {
                            // Weight is 1, plus 1 for the soft dome, plus 1 when the tube size
                            // string is exactly "3". For example, DualSoftDomeOpen on tube "3"
                            // gives 3, while DualDomeOpen on tube "2" gives 1.
                            int weighting = 1 + ((earbud == EarbudType.DualSoftDomeOpen) ? 1 : 0) + ((acousticPlumbingItem.TubeSizeString == "3") ? 1 : 0);

                            var newAo = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                            {
                                AcousticPlumbingItem = acousticPlumbingItem,
                                ConnectorType = connector,
                                TubeSizeString = acousticPlumbingItem.TubeSizeString,
                                EarpieceType = EarpieceType.Silicone,
                                EarbudType = earbud,
                                DefaultWeighting = weighting
                            };

                            acousticOptionsWithVents.Add(newAo);
                        }
                    }

                    continue;
                }

                // set occluded options

                if (connector == Connector.BTEThinTube)
                {
                    foreach (var earbud in BTEThinTubeOccludedEarbuds)
                    {
                        // Closed domes are weighted 1, plus 1 for tube "3", so both domes on tube
                        // "3" get 2.
                        int weighting = 1 + ((acousticPlumbingItem.TubeSizeString == "3") ? 1 : 0);

                        var newAo = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                        {
                            AcousticPlumbingItem = acousticPlumbingItem,
                            ConnectorType = connector,
                            TubeSizeString = acousticPlumbingItem.TubeSizeString,
                            EarpieceType = EarpieceType.Silicone,
                            EarbudType = earbud,
                            DefaultWeighting = weighting
                        };

                        acousticOptionsWithVents.Add(newAo);
                    }

                    // For each earmold vent, two options are appended. The first uses the
                    // EarMoldModelingVents earpiece and is weighted by the vent and the tube. The
                    // second has an unknown earpiece and earbud with weight 0.
                    foreach (var ventType in BTEThinTubeEarmoldVents)
                    {
                        // Medium adds 1 and tube "3" adds 1. For example, Medium on tube "3" gives
                        // 2, and Closed on tube "1" gives 0, the same weight as the
                        // unknown-earpiece entry that follows.
                        int weighting = ((ventType == ModelingVent.Medium) ? 1 : 0) + ((acousticPlumbingItem.TubeSizeString == "3") ? 1 : 0);

                        var newAo = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                        {
                            AcousticPlumbingItem = acousticPlumbingItem,
                            ConnectorType = connector,
                            TubeSizeString = acousticPlumbingItem.TubeSizeString,
                            EarpieceType = EarpieceType.EarMoldModelingVents,
                            Vent = ventType,
                            DefaultWeighting = weighting,
                        };
                        acousticOptionsWithVents.Add(newAo);
                        
                        newAo = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                        {
                            AcousticPlumbingItem = acousticPlumbingItem,
                            ConnectorType = connector,
                            TubeSizeString = acousticPlumbingItem.TubeSizeString,
                            EarpieceType = EarpieceType.Unknown,
                            EarbudType = EarbudType.Unknown,
                            DefaultWeighting = 0,
                            Vent = ventType
                        };
                        acousticOptionsWithVents.Add(newAo);
                    }
                    continue;
                }

                // Occluded hook items (and items whose connector maps to NONE) get the four
                // earmold vents. The weight is 2, plus 1 for SmallHook, plus 1 for Medium. For
                // example, SmallHook with Medium gives 4, and MediumHook with Closed gives 2.
                foreach (var ventType in BTEEarhookVents)
                {
                    var weighting = (2 + (acousticPlumbingItem.AcousticPlumbingConnector == AcousticPlumbingConnector.SmallHook ? 1 : 0) + (ventType == ModelingVent.Medium ? 1 : 0));
                    
                    var newAo = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                    {
                        AcousticPlumbingItem = acousticPlumbingItem,
                        ConnectorType = connector,
                        TubeSizeString = acousticPlumbingItem.TubeSizeString,
                        EarpieceType = EarpieceType.EarMoldModelingVents,
                        Vent = ventType,
                        DefaultWeighting = weighting,
                    };
                    acousticOptionsWithVents.Add(newAo);
                }

                // Each hook item also ends with a zero-weight Open-vent entry with an unknown
                // earpiece, so it yields five options in all.
                var newOccludeAo = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                {
                    AcousticPlumbingItem = acousticPlumbingItem,
                    ConnectorType = connector,
                    TubeSizeString = acousticPlumbingItem.TubeSizeString,
                    EarpieceType = EarpieceType.Unknown,
                    Vent = ModelingVent.Open,
                    DefaultWeighting = 0
                };

                acousticOptionsWithVents.Add(newOccludeAo);
            }
        }

        /// <summary>
        /// Legacy BTE options, with no earpiece or earbud set on any of them. An open thin-tube
        /// item gets one Open vent weighted 1, plus 1 for tube "3". Open items with any other
        /// connector add nothing. Every non-open item, thin tube included, gets the four earhook
        /// vents and then a zero-weight Open entry.
        /// </summary>
        public static void AddAcousticOptionsForABteDevice(this ICollection<IAcousticOption> acousticOptionsWithVents, int eiId, IEnumerable<AcousticPlumbingItem> acousticPlumbingItems)
        {
            foreach (var acousticPlumbingItem in acousticPlumbingItems)
            {
                var connector = GetConnector(acousticPlumbingItem.AcousticPlumbingConnector);

                if (acousticPlumbingItem.IsOpen)
                {
                    if (connector == Connector.BTEThinTube)
                    {
                        foreach (var ventType in BTELegacyOpenVents)
                        {
                            var weighting = 1 + ((acousticPlumbingItem.TubeSizeString == "3") ? 1 : 0);
                            var newAo = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                            {
                                AcousticPlumbingItem = acousticPlumbingItem,
                                ConnectorType = connector,
                                TubeSizeString = acousticPlumbingItem.TubeSizeString,
                                Vent = ventType,
                                DefaultWeighting = weighting
                            };

                            acousticOptionsWithVents.Add(newAo);
                        }
                    }

                    continue;
                }

                foreach (var ventType in BTELegacyEarhookVents)
                {
                    // Uses the same rule as the Coburn earhook path: 2, plus 1 for SmallHook, plus
                    // 1 for Medium. For example, a MediumHook with a Small vent gives 2, and a
                    // SmallHook with a Medium vent gives 4.
                    var weighting = (2 + (acousticPlumbingItem.AcousticPlumbingConnector == AcousticPlumbingConnector.SmallHook ? 1 : 0) + (ventType == ModelingVent.Medium ? 1 : 0));
                    var newAo = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                    {
                        AcousticPlumbingItem = acousticPlumbingItem,
                        ConnectorType = connector,
                        TubeSizeString = acousticPlumbingItem.TubeSizeString,
                        Vent = ventType,
                        DefaultWeighting = weighting,
                    };
                    acousticOptionsWithVents.Add(newAo);
                }

                // The Open vent is appended last, with weight 0, so it ranks below every earhook
                // vent above, whose minimum weight is 2.
                foreach (var ventType in BTELegacyInvalidEarhookVents)
                {
                    var newOccludedAo = new AcousticOptionWithVent(eiId, RICReceiverTypeEnum.NOT_APPLICABLE)
                    {
                        AcousticPlumbingItem = acousticPlumbingItem,
                        ConnectorType = connector,
                        TubeSizeString = acousticPlumbingItem.TubeSizeString,
                        Vent = ventType,
                        DefaultWeighting = 0
                    };

                    acousticOptionsWithVents.Add(newOccludedAo);
                }
            }
        }

        #endregion

    }
}

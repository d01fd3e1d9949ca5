/*
 * Answers whether an engineering instrument carries a requested set of calibrations by reading
 * single parameters from its hardware calibration memory. DoesInstrumentHaveCalibrations first
 * returns null when the firmware lists no HardwareVis memory type. Next, ValidateCalibrations
 * throws for requested flags the device cannot support. Then each requested flag is checked in a
 * fixed order, and the first missing calibration returns false. Each private property reads one
 * value at channel 0 through the instrument passed to the constructor.
 */
using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
	/// <summary>
	/// Single access point for common instrument calibration logic
	/// </summary>
	internal class HIACommonInstrumentCalibration
	{
		private EngineeringInstrument instrument;

		/// <summary>
		/// The channel of a parameter that has no channels.
		/// </summary>
		private const int NoChanIndx = 0;

		/// <summary>
		/// The instrument is held for the object's whole life, and every check reads through it.
		/// </summary>
		internal HIACommonInstrumentCalibration(EngineeringInstrument instrument)
		{
			this.instrument = instrument;
		}

		/// <summary>
		/// Returns if Instrument has all of the calibrations specified.
		/// </summary>
		/// <param name="calibrations">The calibrations to verify.</param>
		/// <returns>null if the instrument has no hardware calibration memory; otherwise whether all calibrations are present</returns>
		internal bool? DoesInstrumentHaveCalibrations(CalibrationType calibrations)
		{
			// Null means the question cannot be answered, which is different from false. Because
			// this test comes first, a device without HardwareVis never reaches
			// ValidateCalibrations and so never throws.
			if (!instrument.FirmwareData.GetMemoryTypes().Contains(MemoryTypeID.HardwareVis))
			{
				return null;
			}

			// Unsupported requests throw here, before any calibration value is read.
			ValidateCalibrations(calibrations);

			// Only requested flags are tested, so an empty request returns true. Example:
			// InputStage|OutputStage with input calibrated and output not passes this branch, and
			// the next one returns false.
			if (calibrations.HasFlag(CalibrationType.InputStageCalibration) && !IsInputStageCalibrated)
			{
				return false;
			}
			else if (calibrations.HasFlag(CalibrationType.OutputStageCalibration) && !IsOutputStageCalibrated)
			{
				return false;
			}
			else if (calibrations.HasFlag(CalibrationType.ArtifactCancellation) && !IsArtifactCancellationCalibrated)
			{
				return false;
			}
			else if (calibrations.HasFlag(CalibrationType.DirectionalCompensation) && !HasAnyDirectionalCompensationBeenDone)
			{
				return false; 
			}
			else if (calibrations.HasFlag(CalibrationType.ManualCalibration) && !IsManuallyCalibrated)
			{
				return false;
			}
			else if (calibrations.HasFlag(CalibrationType.DualOmniCalibration) && !IsDualOmniCalibrated)
			{
				return false;
			}
			else if (calibrations.HasFlag(CalibrationType.RealEarMeasurement) && !IsRealEarMeasurementCalibrated)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		private void ValidateCalibrations(CalibrationType calibrations)
		{
			// Real ear measurement needs its own memory type, separate from the HardwareVis type
			// checked by the caller.
			if (calibrations.HasFlag(CalibrationType.RealEarMeasurement) && !instrument.FirmwareData.GetMemoryTypes().Contains(MemoryTypeID.RealEarMeasurement))
			{
				throw new AudiologyException("Aid does not support Real Ear Measurement.");
			}
			// Dual omni support is judged by whether the parameter exists at all, not by its
			// value.
			if (calibrations.HasFlag(CalibrationType.DualOmniCalibration) && !instrument.FirmwareData.ParamExists(MemoryTypeID.HardwareVis, FirmwareParameters.omnidualmemsmmenbl, NoChanIndx))
			{
				throw new AudiologyException("Aid does not support Dual Omni Mic Calibration.");
			}
		}

		private bool IsInputStageCalibrated
		{
			get
			{
				// As in most of these checks, only the exact value 1 counts as calibrated, so any
				// other value gives false.
				return 1 == instrument.GetInstrumentParameter(MemoryTypeID.HardwareVis,
						HardwareParameters.inptanlgtrim, NoChanIndx);
			}
		}

		private bool IsOutputStageCalibrated
		{
			get
			{
				return 1 == instrument.GetInstrumentParameter(MemoryTypeID.HardwareVis,
						HardwareParameters.outsgnlgnstrim, NoChanIndx);
			}
		}

		private bool IsArtifactCancellationCalibrated
		{
			get
			{
				return 1 == instrument.GetInstrumentParameter(MemoryTypeID.HardwareVis,
					HardwareParameters.artfctcancltnenbl, NoChanIndx);
			}
		}

		private bool HasAnyDirectionalCompensationBeenDone
		{
			get
			{
				// Unlike the other checks, any nonzero value in either of two parameters counts,
				// and only both being zero gives false.
				return 0 != instrument.GetInstrumentParameter(MemoryTypeID.HardwareVis,
					HardwareParameters.omni1mmcnstmag, NoChanIndx) ||
					0 != instrument.GetInstrumentParameter(MemoryTypeID.HardwareVis,
						HardwareParameters.omni0mmcnstmag, NoChanIndx);
			}
		}

		private bool IsManuallyCalibrated
		{
			get
			{
				return 1 == instrument.GetInstrumentParameter(MemoryTypeID.HardwareVis,
					HardwareParameters.mnlclbrtnenbl, NoChanIndx);
			}
		}

		private bool IsDualOmniCalibrated
		{
			get
			{
                return 1 == instrument.GetInstrumentParameter(MemoryTypeID.HardwareVis,
					HardwareParameters.omnidualmemsmmenbl, NoChanIndx);
			}
		}

		private bool IsRealEarMeasurementCalibrated
		{
			get
			{
				// Reads from the RealEarMeasurement memory, whose presence ValidateCalibrations
				// has already confirmed when this flag is requested.
				return 1 == instrument.GetInstrumentParameter(MemoryTypeID.RealEarMeasurement,
				   RealEarMeasurementParameters.domenable_grp0, NoChanIndx);
			}
		}
	}
}

/*
 * Translates between a parameter's real value and its bit field in memory words. DspToParam
 * decodes a field, either read from block data or taken from one given word. ParamToDsp encodes a
 * value and merges it into the words the field spans. Quantize snaps a value onto the step grid
 * inside the definition's limits. Every entry point first checks the definition with AsBitField,
 * and StepsOf and ValueOf convert between values and step counts, clamped to what the field width
 * can hold.
 */
using System;
using System.Globalization;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Specification
{
    /// <summary>
    /// Translates ParamDefinition bit fields. A field of n bits at bit b of word a is read as
    /// (word(a) >> b) &amp; (2^n - 1); when b + n exceeds the word width the field goes on into
    /// the next words, the first word holding the most significant bits. Signed fields are two's
    /// complement. The field integer k stands for Offset + k * StepSize.
    /// </summary>
    public class BitFieldParamTranslator : IParamTranslator
    {
        public double DspToParam(IParamDefinition paramDefinition, IMemoryBlockData memoryData)
        {
            ParamDefinition definition = AsBitField(paramDefinition);
            IMemoryBlockSpecification specification = memoryData.MemoryBlockSpecification;
            // The block's own word width decides how many consecutive words the field is gathered
            // from.
            ulong field = ReadField(definition, specification.BitsPerWord, memoryData);
            return Decode(definition, field);
        }

        public double DspToParam(IParamDefinition paramDefinition, IMemoryBlockSpecification memorySpecification, uint dspValue)
        {
            ParamDefinition definition = AsBitField(paramDefinition);
            // A field that fits in one word is shifted down and masked: 4 bits at bit 4 of 0x00A5
            // give 0xA. Otherwise the given word is taken as the field itself, unshifted.
            ulong field = (definition.BitOffset + definition.NumberOfBits <= memorySpecification.BitsPerWord)
                ? ((ulong)dspValue >> definition.BitOffset) & Mask(definition.NumberOfBits)
                : dspValue & Mask(definition.NumberOfBits);
            return Decode(definition, field);
        }

        public void ParamToDsp(IParamDefinition paramDefinition, IMemoryBlockData memoryData, double value)
        {
            ParamDefinition definition = AsBitField(paramDefinition);
            // Encode clamps only to the field's step range, not to MinValue and MaxValue, so an
            // out-of-limit value the field can represent is written as is.
            WriteField(definition, memoryData.MemoryBlockSpecification.BitsPerWord, memoryData, Encode(definition, value));
        }

        public double Quantize(IParamDefinition paramDefinition, IMemoryBlockSpecification memorySpecification, double value)
        {
            ParamDefinition definition = AsBitField(paramDefinition);
            // Clamping first keeps the step count near the limits, so only the rounding step below
            // can overshoot them.
            double limited = Math.Min(Math.Max(value, definition.MinValue), definition.MaxValue);
            long step = StepsOf(definition, limited);
            double quantized = ValueOf(definition, step);
            // A limit that is not on the step grid rounds to the nearest step inside the limits.
            double tolerance = Math.Abs(StepSize(definition)) * 1e-9;
            // Example: Max 1, Step 0.4, Offset 0; 1 / 0.4 = 2.5 rounds away from zero to 3, giving
            // 1.2 > 1, so one step back gives 0.8. The sign of StepSize keeps this correct for
            // negative steps.
            if (quantized > definition.MaxValue + tolerance && step > MinSteps(definition))
                quantized = ValueOf(definition, step - Math.Sign(StepSize(definition)));
            else if (quantized < definition.MinValue - tolerance && step < MaxSteps(definition))
                quantized = ValueOf(definition, step + Math.Sign(StepSize(definition)));
            return quantized;
        }

        #region Field arithmetic

        private static ParamDefinition AsBitField(IParamDefinition paramDefinition)
        {
            ParamDefinition definition = paramDefinition as ParamDefinition;
            if (definition == null)
                throw new EngineeringException("BitFieldParamTranslator: no bit field definition for " + paramDefinition);
            // Widths from 1 to 64 keep Mask and the shifts below defined.
            if (definition.NumberOfBits < 1 || definition.NumberOfBits > 64 || definition.BitOffset < 0)
                throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
                    "BitFieldParamTranslator: {0} has an invalid bit field ({1} bits at bit {2}).", definition, definition.NumberOfBits, definition.BitOffset));
            return definition;
        }

        private static ulong Mask(int bits)
        {
            // C# masks a 64-bit shift count to 6 bits, so 1UL << 64 would be 1; a full-width field
            // needs its own case.
            return bits >= 64 ? ulong.MaxValue : ((1UL << bits) - 1);
        }

        private static double StepSize(ParamDefinition definition)
        {
            // A zero step would divide by zero in StepsOf, so it counts as 1.
            return definition.StepSize == 0 ? 1.0 : definition.StepSize;
        }

        private static long MinSteps(ParamDefinition definition)
        {
            // A signed 8-bit field spans -128 to 127. Widths are capped at 63 so that the shift
            // stays inside a long; an unsigned field of 63 or 64 bits is capped at long.MaxValue.
            return definition.Signed ? -(1L << (Math.Min(definition.NumberOfBits, 63) - 1)) : 0;
        }

        private static long MaxSteps(ParamDefinition definition)
        {
            if (definition.Signed)
                return (1L << (Math.Min(definition.NumberOfBits, 63) - 1)) - 1;
            return definition.NumberOfBits >= 63 ? long.MaxValue : (1L << definition.NumberOfBits) - 1;
        }

        private static long StepsOf(ParamDefinition definition, double value)
        {
            // The comparisons are made on the double before the cast, so an out-of-range quotient
            // never overflows the conversion to long.
            double steps = Math.Round((value - definition.Offset) / StepSize(definition), MidpointRounding.AwayFromZero);
            if (steps <= MinSteps(definition))
                return MinSteps(definition);
            if (steps >= MaxSteps(definition))
                return MaxSteps(definition);
            return (long)steps;
        }

        private static double ValueOf(ParamDefinition definition, long steps)
        {
            return definition.Offset + steps * StepSize(definition);
        }

        private static ulong Encode(ParamDefinition definition, double value)
        {
            // Negative step counts are two's complement cut to the field width: -3 in 8 bits
            // becomes 0xFD.
            return (ulong)StepsOf(definition, value) & Mask(definition.NumberOfBits);
        }

        private static double Decode(ParamDefinition definition, ulong field)
        {
            long steps;
            // Sign extension sets every bit above the field when its top bit is set, so 0xFD in 8
            // bits reads back as -3. A 64-bit field is already a full long.
            if (definition.Signed && definition.NumberOfBits < 64 && (field & (1UL << (definition.NumberOfBits - 1))) != 0)
                steps = (long)(field | ~Mask(definition.NumberOfBits));
            else
                steps = (long)field;

            double value = ValueOf(definition, steps);
            double tolerance = Math.Abs(StepSize(definition)) * 1e-9;
            // The tolerance absorbs floating error of a billionth of a step. The exception carries
            // the value clamped into the limits.
            if (value < definition.MinValue - tolerance || value > definition.MaxValue + tolerance)
            {
                throw new TranslationErrorException(string.Format(CultureInfo.InvariantCulture,
                    "{0}: memory holds {1}, outside {2} to {3}.", definition, value, definition.MinValue, definition.MaxValue),
                    Math.Min(Math.Max(value, definition.MinValue), definition.MaxValue));
            }
            return value;
        }

        #endregion

        #region Word access

        // Number of words the field touches, starting at its word.
        private static int WordCount(ParamDefinition definition, int bitsPerWord)
        {
            // Example: 8 bits at bit 12 in 16-bit words give (12 + 8 + 15) / 16 = 2 words.
            return (definition.BitOffset + definition.NumberOfBits + bitsPerWord - 1) / bitsPerWord;
        }

        private static ulong ReadField(ParamDefinition definition, int bitsPerWord, IMemoryBlockData memoryData)
        {
            int words = WordCount(definition, bitsPerWord);
            ulong combined = 0;
            for (int i = 0; i < words; i++)
            {
                // Each earlier word moves up by one word width, so the first word ends up most
                // significant, matching the layout WriteField writes.
                combined = (combined << bitsPerWord) | (ReadWord(memoryData, definition.BlockAddressPlusOffset + (uint)i) & Mask(bitsPerWord));
            }
            // The least significant bits of the field sit BitOffset bits up in the last word.
            return (combined >> definition.BitOffset) & Mask(definition.NumberOfBits);
        }

        private static void WriteField(ParamDefinition definition, int bitsPerWord, IMemoryBlockData memoryData, ulong field)
        {
            int words = WordCount(definition, bitsPerWord);
            // The field's position is expressed across all spanned words. Continuing the 8 bits at
            // bit 12 example: fieldMask is 0xFF000, word 0 takes mask 0xF with shift 16, and word
            // 1 takes 0xF000 with shift 0.
            ulong fieldMask = Mask(definition.NumberOfBits) << definition.BitOffset;
            ulong shifted = (field & Mask(definition.NumberOfBits)) << definition.BitOffset;
            for (int i = 0; i < words; i++)
            {
                int shift = (words - 1 - i) * bitsPerWord;
                ulong wordMask = (fieldMask >> shift) & Mask(bitsPerWord);
                // A word the field does not reach is left unread and unwritten.
                if (wordMask == 0)
                    continue;
                uint address = definition.BlockAddressPlusOffset + (uint)i;
                ulong word = ReadWord(memoryData, address);
                // Read-modify-write keeps every bit outside the field as it was.
                word = (word & ~wordMask) | ((shifted >> shift) & wordMask);
                WriteWord(memoryData, address, word);
            }
        }

        // The translator is itself the parameter update, so blocks that translate on access are
        // read and written without it.
        private static ulong ReadWord(IMemoryBlockData memoryData, uint address)
        {
            ISetTranslatedData translated = memoryData as ISetTranslatedData;
            return translated != null ? translated.GetDataWithoutParameterUpdate(address) : memoryData.Data(address);
        }

        private static void WriteWord(IMemoryBlockData memoryData, uint address, ulong value)
        {
            ISetTranslatedData translated = memoryData as ISetTranslatedData;
            if (translated != null)
                translated.SetDataWithoutParameterUpdate(address, value);
            else
                memoryData.Data(address, value);
        }

        #endregion
    }
}

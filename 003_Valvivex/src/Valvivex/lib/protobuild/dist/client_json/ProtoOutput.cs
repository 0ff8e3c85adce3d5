/*
 * Encodes ProtoItem messages into a growing byte list using protobuf wire rules. Each Write emits
 * a tag, which is the field number shifted left three bits plus the wire type, then the value as a
 * varint, as little-endian fixed bytes, or as a length-prefixed block. Nested messages and packed
 * strings are written first and then get their length varint inserted in front, because their size
 * is only known afterwards. The negative-number writers and SizeCalculator must agree on byte
 * counts, since packed arrays write a precomputed size before their elements.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace valvivex {

	public class ProtoOutput {

		/// <summary>
		/// Output accumulates here until GetBytes copies it out; InsertVarUint depends on being
		/// able to insert into the middle of it.
		/// </summary>
		List<byte> ioBuffer;

		/// <summary>
		/// These are bytes six to ten of a negative int encoded as a 64-bit varint: the sign bits
		/// continue as 0xFF, and the last byte holds bit 63.
		/// </summary>
		static readonly byte[] NEGATIVE_VAR_INT_SUFFIX = new byte[] {0xFF,0xFF,0xFF,0xFF,0x01 }; //sign extend negative values to full varint64

		public ProtoOutput( int estimateSize = 128 ) {
			ioBuffer = new List<byte> (estimateSize);
		}

		/// <summary>
		/// Builds a fresh output, lets the item write its fields into it, and returns the resulting
		/// array.
		/// </summary>
		public static byte[] ToBytes( ProtoItem obj, int estimateByteSize = 128 ) {
			ProtoOutput output = new ProtoOutput (estimateByteSize);
			obj.Write (output);
			return output.GetBytes ();
		}

		public static void ToStream( ProtoItem obj, System.IO.Stream stream, int estimateByteSize = 128 ) {
			byte[] bytes = ToBytes (obj, 128);
			stream.Write (bytes, 0, bytes.Length);
		}

		public byte[] GetBytes() {
			return ioBuffer.ToArray ();
		}

// Open functions

		public void WritePacked (uint field, int[] value) {
			// Wire type String marks the length-delimited packed block; an empty or null array
			// still writes the tag followed by length 0.
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				// The length is summed before anything is written; each negative entry counts 10
				// bytes, which matches the ten bytes WriteNegativeVarInt emits.
				uint size = 0;
				foreach (int val in value) {
					size += SizeCalculator.ComputeRawVarint32Size(val);
				}
				WriteVarUint(size);
				foreach (int v in value) {
					if(v >= 0) {
						WriteVarUint((uint)v);
					} else {
						WriteNegativeVarInt(v);
					}
				}
			}
		}
		// int
		public void Write (uint field, int value) {
			// The tag carries wire type 0 (varint): field 1 gives tag byte 0x08, and the value 300
			// follows as 0xAC 0x02.
			WriteVarUint (((field << 3)));
			// Negative ints are sign-extended to ten bytes rather than cut to a 32-bit varint.
			if (value < 0) 
				WriteNegativeVarInt (value);
			else
				WriteVarUint ((uint)value);
		}
		/// <summary>
		/// This is the unpacked repeated form, where each element gets its own tag; a null or empty
		/// array writes nothing.
		/// </summary>
		public void Write (uint field, int[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					Write (field, value [i]);
			}
		}
		// sint
		public void WriteZ (uint field, int value) {
			WriteVarUint ((field << 3));
			// Zigzag keeps small negative numbers short: -1 becomes 1 and takes one byte instead
			// of ten.
			WriteVarUint (Zig (value));
		}
		public void WriteZ (uint field, int[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					WriteZ (field, value [i]);
			}
		}

		// uint
		public void Write (uint field, uint value) {
			WriteVarUint ((field << 3));
			WriteVarUint (value);
		}
		public void Write (uint field, uint[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					Write (field, value [i]);
			}
		}

		public void WritePacked (uint field, uint[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
		
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				uint size = 0;
				foreach (uint val in value) {
					size += SizeCalculator.ComputeRawVarint32Size(val);
				}
				WriteVarUint(size);
				foreach (uint v in value) {
					WriteVarUint(v);
				}
			}
		}

		// long
		public void Write (uint field, long value) {
			WriteVarUint ((field << 3));
			if (value < 0)
				WriteNegativeVarLong (value);
			else
				WriteVarUlong ((ulong)value);
		}
		public void Write (uint field, long[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					Write (field, value [i]);
			}
		}
		public void WritePacked (uint field, long[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				uint size = 0;
				foreach (long val in value) {
					// Negative longs count 10 bytes, which matches the ten bytes
					// WriteNegativeVarLong emits.
					size += SizeCalculator.ComputeRawVarint64Size(val);
				}
				WriteVarUint(size);
				foreach (long v in value) {
					if(v < 0) {
						WriteNegativeVarLong(v);
					} else {
						WriteVarUlong((ulong)v);
					}
				}
			}
		}
		public void WriteZ (uint field, long value) {
			WriteVarUint ((field << 3));
			WriteVarUlong (Zig (value));
		}
		public void WriteZ (uint field, long[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					WriteZ (field, value [i]);
			}
		}
		public void WritePackedZ (uint field, long[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				uint size = 0;
				foreach (long val in value) {
					// Sizes are measured on the zigzag value, which is unsigned, so the same value
					// the loop below writes is the one counted.
					size += SizeCalculator.ComputeRawVarint64Size(Zig(val));
				}
				WriteVarUint(size);
				foreach (long v in value) {
					WriteVarUlong(Zig(v));
				}
			}
		}

		public void WritePackedZ (uint field, int[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				uint size = 0;
				foreach (int val in value) {
					size += SizeCalculator.ComputeRawVarint32Size(Zig(val));
				}
				WriteVarUint(size);
				foreach (int v in value) {
					WriteVarUint(Zig(v));
				}
			}
		}
		// ulong
		public void Write (uint field, ulong value) {
			WriteVarUint ((field << 3));
			WriteVarUlong (value);
		}
		public void Write (uint field, ulong[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					Write (field, value [i]);
			}
		}
		public void WritePacked (uint field, ulong[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				uint size = 0;
				foreach (ulong val in value) {
					size += SizeCalculator.ComputeRawVarint64Size(val);
				}
				WriteVarUint(size);
				foreach (ulong v in value) {
					WriteVarUlong(v);
				}
			}
		}

		// float
		public void Write (uint field, float value) {
			WriteVarUint (((field << 3) | (uint)WireType.Fixed32));
			// The float's bits are reinterpreted as an int and written as four little-endian
			// bytes; the BitConverter round trip keeps the bit pattern whatever the platform's
			// byte order.
			WriteInt32 (BitConverter.ToInt32 (BitConverter.GetBytes (value), 0));
		}
		public void Write (uint field, float[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					Write (field, value [i]);
			}
		}
		public void WritePacked (uint field, float[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				// Fixed-width entries need no size pass: 3 floats make a 12-byte block.
				uint size = (uint)(4 * value.Length);
				WriteVarUint(size);
				foreach (float v in value) {
					WriteInt32(BitConverter.ToInt32(BitConverter.GetBytes(v), 0));
				}
			}
		}

		// double
		public void Write (uint field, double value) {
			WriteVarUint (((field << 3) | (uint)WireType.Fixed64));
			WriteInt64 (BitConverter.ToInt64 (BitConverter.GetBytes (value), 0));
		}
		public void Write (uint field, double[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					Write (field, value [i]);
			}
		}
		public void WritePacked (uint field, double[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				uint size = (uint)(8 * value.Length);
				WriteVarUint(size);
				foreach (double v in value) {
					WriteInt64(BitConverter.ToInt64(BitConverter.GetBytes(v), 0));
				}
			}
		}

		// string
		static readonly System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

		public void Write (uint field, string value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			// Null and empty strings both encode as length 0, so a reader cannot tell them apart.
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				var bytes = encoding.GetBytes(value);
				// The length is the UTF-8 byte count, not the character count: "é" has Length 1
				// but writes length 2.
				WriteVarUint((uint)(bytes.Length));
				ioBuffer.AddRange(bytes);
			}
		}
		public void Write (uint field, string[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					if (value[i] != null)
						Write (field, (string)(value [i]));
			}
		}
		public void WritePacked (uint field, string[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				// The position before the first entry marks where the block length is inserted
				// once all entries are written.
				int start = ioBuffer.Count;
				for (int i = 0, n = value.Length;i < n; i++) {
					var bytes = encoding.GetBytes(value[i]);
					WriteVarUint((uint)(bytes.Length));
					ioBuffer.AddRange(bytes);
				}
				InsertVarUint((uint)(ioBuffer.Count - start), start);
			}
		}
		public void WritePacked (uint field, ProtoItem[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				int start = ioBuffer.Count;
				for (int i = 0, n = value.Length;i < n; i++) {
					// Each element gets its own length prefix but no tag, and all of them sit
					// inside one outer length-delimited block.
					Write(field, value[i], false);
				}
				InsertVarUint((uint)(ioBuffer.Count - start), start);;
			}
		}
		// byte
		public void Write (uint field, byte[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				WriteVarUint ((uint)value.Length);
				ioBuffer.AddRange (value);
			}
		}

		// bool
		public void Write (uint field, bool value) {
			WriteVarUint (((field << 3)));
			// A bool is a one-byte varint, either 1 or 0.
			ioBuffer.Add (value ? (byte)1 : (byte)0);
		}
		public void Write (uint field, bool[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					Write (field, value [i]);
			}
		}
		public void WritePacked (uint field, bool[] value) {
			WriteVarUint ((field << 3) | (uint)WireType.String); 
			if (value == null || value.Length == 0) {
				WriteVarUint(0); 
			} else {
				// Each bool takes exactly one byte, so the block length equals the element count.
				uint size = (uint)value.Length;
				WriteVarUint(size);
				foreach (bool v in value) {
					ioBuffer.Add(v ? (byte)1 : (byte)0);
				}
			}
		}

		/// <summary>
		/// With writeTag false, WritePacked can write nested items inside a block that is already
		/// tagged.
		/// </summary>
		public void Write (uint field, ProtoItem value, bool writeTag = true) {
			if (writeTag)
				WriteVarUint ((field << 3) | (uint)WireType.String);
			if (value != null) {
				// The nested item writes straight into this buffer; its byte count is then
				// measured from start, and the length is prefixed at that position.
				int start = ioBuffer.Count;
				value.Write (this);
				InsertVarUint((uint)(ioBuffer.Count - start), start);
			} else {
				// A null item still writes a zero length, so the field is present but empty.
				WriteVarUint(0);
			}
		}


		/// <summary>
		/// Inserts a varint at index and shifts the bytes after it. The loop marks every byte as
		/// continued, and the last line clears the flag on the final byte, so 200 inserts 0xC8 then
		/// 0x01.
		/// </summary>
		void InsertVarUint(uint value, int index) {
			do {
				ioBuffer.Insert(index, (byte)((value & 0x7F) | 0x80));
				index++;
				value = value >> 7;
			} while(value != 0);
			ioBuffer[index - 1] = (byte)((ioBuffer [index - 1]) & 0x7F);
		}

		public void Write (uint field, ProtoItem[] value) {
			if (value != null && value.Length > 0) {
				for (int i = 0, n = value.Length;i < n; i++)
					Write (field, value [i]);
			}
		}

		/// <summary>
		/// Emits seven bits at a time, lowest group first, and always at least one byte, so 0
		/// writes 0x00.
		/// </summary>
		void WriteVarUint(uint value) {
			do {
				var bits = (byte)(value & 0x7F);
				value >>= 7;
					ioBuffer.Add((byte)(bits | 0x80));
			} while(value != 0);

			ioBuffer[ioBuffer.Count - 1] = (byte)((ioBuffer [ioBuffer.Count - 1]) & 0x7F); // fix last encoding made is sticky to next field
		}

		void WriteNegativeVarInt(int value) {
			// Each line takes the next seven bits of the sign-extended value. The arithmetic shift
			// fills the high bits with ones, so the fifth byte already carries sign bits, and -1
			// yields five 0xFF bytes before the suffix.
			ioBuffer.Add((byte)(value | 0x80));
			ioBuffer.Add((byte)(value >> 7 | 0x80));
			ioBuffer.Add((byte)(value >> 14 | 0x80));
			ioBuffer.Add((byte)(value >> 21 | 0x80));
			ioBuffer.Add((byte)(value >> 28 | 0x80)); 
			ioBuffer.AddRange(NEGATIVE_VAR_INT_SUFFIX); 
		}

		void WriteVarUlong(ulong value) {
			int i = 0;
			do {
				var bits = (byte)(value & 0x7F);
				value >>= 7;
					ioBuffer.Add((byte)(bits | 0x80));
				i++;
			} while(value != 0);
			ioBuffer[ioBuffer.Count - 1] = (byte)((ioBuffer [ioBuffer.Count - 1]) & 0x7F); // fix last encoding made is sticky to next field
		}

		void WriteNegativeVarLong(long value) {
			// Nine continued groups cover bits 0 to 62, and the closing 0x01 is bit 63, which is
			// set for every negative value, making ten bytes in all.
			ioBuffer.Add((byte)(value | 0x80));
			ioBuffer.Add((byte)(value >> 7 | 0x80));
			ioBuffer.Add((byte)(value >> 14 | 0x80));
			ioBuffer.Add((byte)(value >> 21 | 0x80));
			ioBuffer.Add((byte)(value >> 28 | 0x80));
			ioBuffer.Add((byte)(value >> 35 | 0x80));
			ioBuffer.Add((byte)(value >> 42 | 0x80));
			ioBuffer.Add((byte)(value >> 49 | 0x80));
			ioBuffer.Add((byte)(value >> 56 | 0x80));
			ioBuffer.Add((byte)0x01);
		}

		void WriteInt32 (int value) {
			// Least significant byte first.
			ioBuffer.Add((byte)value);
			ioBuffer.Add((byte)(value >> 0x08));
			ioBuffer.Add((byte)(value >> 0x10));
			ioBuffer.Add((byte)(value >> 0x18));
		}
		void WriteInt64 (long value) {
			ioBuffer.Add((byte)value);
			ioBuffer.Add((byte)(value >> 0x08));
			ioBuffer.Add((byte)(value >> 0x10));
			ioBuffer.Add((byte)(value >> 0x18));
			ioBuffer.Add((byte)(value >> 0x20));
			ioBuffer.Add((byte)(value >> 0x28));
			ioBuffer.Add((byte)(value >> 0x30));
			ioBuffer.Add((byte)(value >> 0x38));
		}

		static uint Zig (int value) {
			// Zigzag shifts left and XORs with the sign spread over all bits, which maps 0, -1, 1,
			// -2 to 0, 1, 2, 3.
			return (uint)((value << 1) ^ (value >> 31));
		}
		static ulong Zig (long value) {
			return (ulong)((value << 1) ^ (value >> 63));
		}

		public void Write(uint field, System.TimeSpan duration) {
			// Durations go on the wire as whole milliseconds through the long writer; the cast
			// drops any fraction, so 1.5 ms is written as 1.
			long millis = (long)duration.TotalMilliseconds;
			Write (field, millis);
		}
}
}

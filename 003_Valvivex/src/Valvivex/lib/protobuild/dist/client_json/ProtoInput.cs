using System;

namespace valvivex {
public enum WireType {
	None = -1,
	Varint = 0,

	Fixed64 = 1,
	String = 2,
	StartGroup = 3,
	EndGroup = 4,
	Fixed32 = 5,
	SignedVarint = 8
}

}

namespace valvivex {
/// <summary>
/// Reads the bytes that ProtoOutput writes: tagged fields, varints (negative ints sign-extended to ten bytes),
/// zigzag, fixed32 floats, length-delimited strings, bytes and sub-messages, repeated fields (one entry per
/// element, or packed blocks for numbers).
/// </summary>
public class ProtoInput {

	/// <summary>Where the reader stood when StartCheckPoint was called.</summary>
	public class CheckpointItem {
		internal int position;
		internal int limit;
		internal int lastTag;
	}

	static readonly System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

	readonly byte[] buffer;
	readonly ValvivexRoot root;
	int position;
	int limit;
	int lastTag;

	/// <summary>
	/// A null array reads as empty, so FromBytes yields an item with no fields set.
	/// </summary>
	public ProtoInput(byte[] bytes, ValvivexRoot root = null) {
		buffer = bytes ?? new byte[0];
		limit = buffer.Length;
		this.root = root;
	}

	/// <summary>The root the items read are bound to; items read without one get the default root.</summary>
	public ValvivexRoot Root {
		get { return root ?? ValvivexItem.DefaultRoot; }
	}

	public static T FromBytes<T>(byte[] bytes, ValvivexRoot root = null) where T : ProtoItem {
		return (T)FromBytes(bytes, typeof(T), root);
	}

	public static ProtoItem FromBytes(byte[] bytes, Type type, ValvivexRoot root) {
		var input = new ProtoInput(bytes, root);
		var item = (ProtoItem)Activator.CreateInstance(type);
		item.Read(input);
		return item;
	}

	public static T FromStream<T>(System.IO.Stream stream, ValvivexRoot root = null) where T : ProtoItem {
		using (var memory = new System.IO.MemoryStream()) {
			stream.CopyTo(memory);
			return FromBytes<T>(memory.ToArray(), root);
		}
	}

	/// <summary>Reads the next field's header and returns its field number, or 0 at the end of the current message.</summary>
	public int ReadFieldHeader() {
		// Reaching the limit is what ends a message. A header whose field number is 0 also returns
		// 0 and ends ProtoItem.Read.
		if (position >= limit) {
			lastTag = 0;
			return 0;
		}
		// Kept so Skip and ReadRepeated can see this field's wire type.
		lastTag = (int)ReadVarint();
		return lastTag >> 3;
	}

	/// <summary>Skips the value of the field whose header was read last.</summary>
	public void Skip() {
		// Groups and wire types 6 and 7 cannot be skipped and throw.
		switch ((WireType)(lastTag & 7)) {
		case WireType.Varint: ReadVarint(); break;
		case WireType.Fixed64: Advance(8); break;
		case WireType.String: Advance(ReadLength()); break;
		case WireType.Fixed32: Advance(4); break;
		default: throw new System.IO.InvalidDataException("Cannot skip wire type " + (lastTag & 7) + " of field " + (lastTag >> 3));
		}
	}

	/// <summary>
	/// The cast keeps the low 32 bits, so the ten-byte form of a negative int comes back as the
	/// same int.
	/// </summary>
	public int ReadInt() { return (int)ReadVarint(); }
	public uint ReadUint() { return (uint)ReadVarint(); }
	public long ReadLong() { return (long)ReadVarint(); }
	public ulong ReadUlong() { return ReadVarint(); }
	public bool ReadBool() { return ReadVarint() != 0; }

	public int ReadIntZ() {
		uint n = (uint)ReadVarint();
		// Undoes zigzag: 3 gives 1 ^ -1 = -2, and 4 gives 2 ^ 0 = 2.
		return (int)(n >> 1) ^ -(int)(n & 1);
	}

	public long ReadLongZ() {
		ulong n = ReadVarint();
		return (long)(n >> 1) ^ -(long)(n & 1);
	}

	public float ReadFloat() {
		Advance(4);
		int bits = buffer[position - 4] | buffer[position - 3] << 8 | buffer[position - 2] << 16 | buffer[position - 1] << 24;
		return BitConverter.Int32BitsToSingle(bits);
	}

	public string ReadString() {
		int length = ReadLength();
		// Advance checks the bounds before any byte is touched; the value then lies just behind
		// the new position.
		Advance(length);
		return encoding.GetString(buffer, position - length, length);
	}

	public byte[] ReadBytes() {
		int length = ReadLength();
		Advance(length);
		var bytes = new byte[length];
		Array.Copy(buffer, position - length, bytes, 0, length);
		return bytes;
	}

	public string[] ReadStrings() { return ReadRepeated(ReadString, false); }
	public int[] ReadInts() { return ReadRepeated(ReadInt, true); }
	public uint[] ReadUints() { return ReadRepeated(ReadUint, true); }
	public long[] ReadLongs() { return ReadRepeated(ReadLong, true); }
	public int[] ReadIntZs() { return ReadRepeated(ReadIntZ, true); }
	public long[] ReadLongZs() { return ReadRepeated(ReadLongZ, true); }

	/// <summary>Reads a length-delimited sub-message into a new instance of the given type.</summary>
	public ProtoItem ReadObject(Type type) {
		return ReadObject((ProtoItem)Activator.CreateInstance(type));
	}

	/// <summary>Reads a length-delimited sub-message into the given instance.</summary>
	public ProtoItem ReadObject(ProtoItem item) {
		// The length must fit inside the enclosing message. The limit is then narrowed so
		// ReadFieldHeader returns 0 at the sub-message's end.
		int length = ReadLength();
		int outerLimit = limit;
		if (length > outerLimit - position)
			throw new System.IO.EndOfStreamException("Sub-message of " + length + " bytes runs past the end of its message");
		limit = position + length;
		item.Read(this);
		// Jumps to the sub-message's end even if item.Read stopped early, then restores the outer
		// limit. Swapping these two lines would lose that end.
		position = limit;
		limit = outerLimit;
		return item;
	}

	/// <summary>Reads this entry and every entry of the same field that follows it, as a T[] of the given type.</summary>
	public Array ReadObjects(Type type) {
		return ReadObjects(type, input => input.ReadObject(type));
	}

	/// <summary>As ReadObjects(Type), with each element made by the given reader (e.g. a polymorphic ReadAndCreate).</summary>
	public Array ReadObjects(Type type, Func<ProtoInput, ProtoItem> readAndCreate) {
		var items = ReadRepeated(() => readAndCreate(this), false);
		// The result is a real array of the given type. Array.Copy throws if an element is not
		// assignable to it.
		var array = Array.CreateInstance(type, items.Length);
		Array.Copy(items, array, items.Length);
		return array;
	}

	/// <summary>Remembers where the reader stands (at a sub-message's length) and enters that sub-message.</summary>
	public CheckpointItem StartCheckPoint() {
		// Saved before the length is read, so RestoreCheckpoint goes back to the length prefix and
		// the same sub-message can be read again.
		var checkpoint = new CheckpointItem { position = position, limit = limit, lastTag = lastTag };
		int length = ReadLength();
		if (length > limit - position)
			throw new System.IO.EndOfStreamException("Sub-message of " + length + " bytes runs past the end of its message");
		limit = position + length;
		return checkpoint;
	}

	public void RestoreCheckpoint(CheckpointItem checkpoint) {
		position = checkpoint.position;
		limit = checkpoint.limit;
		lastTag = checkpoint.lastTag;
	}

	/// <summary>
	/// Call this after the field's first header has been read. Entries that follow with the same
	/// field number are gathered too, and packed and unpacked entries may be mixed.
	/// </summary>
	T[] ReadRepeated<T>(Func<T> read, bool packable) {
		var values = new System.Collections.Generic.List<T>();
		int tag = lastTag;
		do {
			// Only number types take the packed form. Strings and sub-messages also use wire type
			// 2 but hold one value each.
			if (packable && (WireType)(lastTag & 7) == WireType.String) {
				int length = ReadLength();
				if (length > limit - position)
					throw new System.IO.EndOfStreamException("Packed field of " + length + " bytes runs past the end of its message");
				int end = position + length;
				while (position < end)
					values.Add(read());
				// Values are not bounded by end, so a last value reaching past it is caught here.
				if (position != end)
					throw new System.IO.InvalidDataException("Packed field of " + length + " bytes ends inside a value");
			} else {
				values.Add(read());
			}
		} while (NextIsSameField(tag));
		return values.ToArray();
	}

	bool NextIsSameField(int tag) {
		if (position >= limit)
			return false;
		int start = position;
		int next = (int)ReadVarint();
		// Only the field number is compared. lastTag takes the new wire type, so the next pass
		// reads that entry in its own form.
		if (next >> 3 == tag >> 3) {
			lastTag = next;
			return true;
		}
		// Rewinds so ReadFieldHeader sees this header again.
		position = start;
		return false;
	}

	int ReadLength() {
		ulong length = ReadVarint();
		// Lengths above int.MaxValue are rejected so position arithmetic stays in int range.
		if (length > int.MaxValue)
			throw new System.IO.InvalidDataException("Bad length " + length);
		return (int)length;
	}

	void Advance(int count) {
		// Written as a subtraction so position + count cannot overflow.
		if (count < 0 || count > limit - position)
			throw new System.IO.EndOfStreamException("Read of " + count + " bytes runs past the end of the message");
		position += count;
	}

	ulong ReadVarint() {
		ulong value = 0;
		// At most ten bytes are read. Bits past 64 in the tenth byte are dropped by the shift.
		for (int shift = 0; shift < 70; shift += 7) {
			if (position >= limit)
				throw new System.IO.EndOfStreamException("Varint runs past the end of the message");
			byte b = buffer[position++];
			value |= (ulong)(b & 0x7F) << shift;
			if ((b & 0x80) == 0)
				return value;
		}
		throw new System.IO.InvalidDataException("Varint longer than ten bytes");
	}
}
}

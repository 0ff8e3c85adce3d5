/*
 * Computes how many bytes a varint will take, so ProtoOutput can write a packed block's length
 * before its elements. Each check masks off the low 7·k bits and stops at the first k where
 * nothing is left.
 */
namespace valvivex {
public class SizeCalculator {

	public SizeCalculator () {
	}

	public static uint ComputeRawVarint64Size (ulong value)
	{
		// For example, 300 has bits above bit 6 but none above bit 13, so it returns 2.
		if ((value & (0xffffffffffffffffL <<  7)) == 0) return 1;
		if ((value & (0xffffffffffffffffL << 14)) == 0) return 2;
		if ((value & (0xffffffffffffffffL << 21)) == 0) return 3;
		if ((value & (0xffffffffffffffffL << 28)) == 0) return 4;
		if ((value & (0xffffffffffffffffL << 35)) == 0) return 5;
		if ((value & (0xffffffffffffffffL << 42)) == 0) return 6;
		if ((value & (0xffffffffffffffffL << 49)) == 0) return 7;
		if ((value & (0xffffffffffffffffL << 56)) == 0) return 8;
		if ((value & (0xffffffffffffffffL << 63)) == 0) return 9;
		return 10;
	}
	public static uint ComputeRawVarint64Size (long svalue)
	{
		// Negative longs are written in ten-byte form, so they return 10 straight away.
		if(svalue < 0) return 10;
		var value =(ulong)svalue;
		if ((value & (0xffffffffffffffffL <<  7)) == 0) return 1;
		if ((value & (0xffffffffffffffffL << 14)) == 0) return 2;
		if ((value & (0xffffffffffffffffL << 21)) == 0) return 3;
		if ((value & (0xffffffffffffffffL << 28)) == 0) return 4;
		if ((value & (0xffffffffffffffffL << 35)) == 0) return 5;
		if ((value & (0xffffffffffffffffL << 42)) == 0) return 6;
		if ((value & (0xffffffffffffffffL << 49)) == 0) return 7;
		if ((value & (0xffffffffffffffffL << 56)) == 0) return 8;
		if ((value & (0xffffffffffffffffL << 63)) == 0) return 9;
		return 10;
	}

	public static uint ComputeRawVarint32Size (uint value)
	{
		// A full 32-bit value needs at most five seven-bit groups.
		if ((value & (0xffffffffL <<  7)) == 0) return 1;
		if ((value & (0xffffffffL << 14)) == 0) return 2;
		if ((value & (0xffffffffL << 21)) == 0) return 3;
		if ((value & (0xffffffffL << 28)) == 0) return 4;
		return 5;
	}
	public static uint ComputeRawVarint32Size (int value)
	{
		// Negative ints are sign-extended to 64 bits on the wire, so they take 10 bytes rather
		// than 5.
		if(value < 0) return 10;
		if ((value & (0xffffffffL <<  7)) == 0) return 1;
		if ((value & (0xffffffffL << 14)) == 0) return 2;
		if ((value & (0xffffffffL << 21)) == 0) return 3;
		if ((value & (0xffffffffL << 28)) == 0) return 4;
		return 5;
	}

}

}

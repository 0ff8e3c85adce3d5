using System;
using valvivex;
using Xunit;

namespace Pangolin.Tests.Valvivex
{
    public class ValvivexBytesTests
    {
        // An item with a field of each kind that ProtoOutput writes.
        class Sample : ProtoItem
        {
            /// <summary>
            /// Each field covers one ProtoOutput write kind, and each sits at the value extremes
            /// set by Full().
            /// </summary>
            public int i; public long l; public uint u; public int z; public long lz; public float f; public bool b;
            public string s = ""; public int[] ints = new int[0]; public string[] strs = new string[0];
            public Sample child; public Sample[] kids = new Sample[0]; public int[] packed = new int[0];

            protected override void ReadKey(int key, ProtoInput input)
            {
                switch (key)
                {
                    case 1: i = input.ReadInt(); break;
                    case 2: l = input.ReadLong(); break;
                    case 3: u = input.ReadUint(); break;
                    case 4: z = input.ReadIntZ(); break;
                    case 5: lz = input.ReadLongZ(); break;
                    case 6: f = input.ReadFloat(); break;
                    case 7: b = input.ReadBool(); break;
                    case 8: s = input.ReadString(); break;
                    case 9: ints = input.ReadInts(); break;
                    case 10: strs = input.ReadStrings(); break;
                    case 11: child = (Sample)input.ReadObject(typeof(Sample)); break;
                    case 12: kids = (Sample[])input.ReadObjects(typeof(Sample)); break;
                    // Key 13 is written packed but read with the same ReadInts as key 9, so the
                    // round trip checks that ReadInts accepts both forms.
                    case 13: packed = input.ReadInts(); break;
                    // Unknown keys must be skipped whole, or the fields after them would be read
                    // from the wrong offset.
                    default: input.Skip(); break;
                }
            }

            public override void Write(ProtoOutput output)
            {
                output.Write(1u, i); output.Write(2u, l); output.Write(3u, u); output.WriteZ(4u, z); output.WriteZ(5u, lz);
                output.Write(6u, f); output.Write(7u, b); output.Write(8u, s); output.Write(9u, ints); output.Write(10u, strs);
                // A null child writes no key at all, which also ends the nesting at the inner
                // Sample.
                if (child != null) output.Write(11u, child);
                // The cast picks the item-array overload of Write.
                output.Write(12u, (ProtoItem[])kids);
                output.WritePacked(13u, packed);
            }
        }

        // An older reader that knows only the string field.
        class OldSample : ProtoItem
        {
            public string s;
            protected override void ReadKey(int key, ProtoInput input)
            {
                // Every other key is skipped, so nested items, repeated fields and the packed
                // field all pass through Skip.
                if (key == 8) s = input.ReadString(); else input.Skip();
            }
            public override void Write(ProtoOutput output) { }
        }

        /// <summary>
        /// The 300-character child string needs a length prefix longer than one varint byte. The ""
        /// entry checks that empty strings in arrays survive.
        /// </summary>
        static Sample Full() => new Sample
        {
            i = -5, l = long.MinValue, u = uint.MaxValue, z = -123456, lz = -9876543210L, f = -1.5f, b = true,
            s = "héllo", ints = new[] { 1, -1, int.MaxValue }, strs = new[] { "a", "", "c" },
            child = new Sample { s = new string('x', 300), i = 7 },
            kids = new[] { new Sample { i = 1 }, new Sample { i = 2, s = "two" } },
            packed = new[] { 3, -300, 0 },
        };

        [Fact]
        public void AnItemWrittenWithProtoOutputReadsBackEqual()
        {
            var back = ProtoItem.FromBytes<Sample>(Full().ToBytes());

            Assert.Equal((-5, long.MinValue, uint.MaxValue, -123456, -9876543210L, -1.5f, true, "héllo"),
                (back.i, back.l, back.u, back.z, back.lz, back.f, back.b, back.s));
            Assert.Equal(new[] { 1, -1, int.MaxValue }, back.ints);
            Assert.Equal(new[] { "a", "", "c" }, back.strs);
            Assert.Equal((7, 300), (back.child.i, back.child.s.Length));
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(back.kids, k => k.i));
            Assert.Equal("two", back.kids[1].s);
            Assert.Equal(new[] { 3, -300, 0 }, back.packed);
        }

        [Fact]
        public void UnknownFieldsOfEveryWireTypeAreSkipped()
        {
            var bytes = Full().ToBytes();
            var output = new ProtoOutput();
            // The field is added after all known fields, so the reader has to skip a fixed64 at
            // the very end.
            output.Write(40u, 2.5d); // fixed64, which Sample never writes
            var extra = output.GetBytes();
            var all = new byte[bytes.Length + extra.Length];
            bytes.CopyTo(all, 0);
            extra.CopyTo(all, bytes.Length);

            Assert.Equal("héllo", ProtoItem.FromBytes<OldSample>(all).s);
        }

        [Fact]
        public void TruncatedBytesAreRefused()
        {
            var bytes = Full().ToBytes();
            // Cutting 3 bytes ends the data inside the last field, which must throw rather than
            // return a partly filled item.
            Array.Resize(ref bytes, bytes.Length - 3);

            Assert.ThrowsAny<System.IO.IOException>(() => ProtoItem.FromBytes<Sample>(bytes));
        }

        [Fact]
        public void DeepCopyOfAValvivexItemKeepsItsFields()
        {
            var pair = new StringKeyStringValuePair { key = "k", value = "v" };

            var copy = (StringKeyStringValuePair)pair.DeepCopy();

            Assert.NotSame(pair, copy);
            Assert.Equal(("k", "v"), (copy.key, copy.value));
            // DeepCopy makes a new item but shares Root instead of copying it.
            Assert.Same(pair.Root, copy.Root);
        }
    }
}

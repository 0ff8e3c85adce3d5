/*
 * Converts ProtoItem headers to and from bytes through ProtoOutput.ToBytes and
 * ProtoInput.FromBytes, and keeps no state of its own.
 */
using pelvotro.network.proto;
using valvivex;
namespace pelvotro.network
{
	public class HeaderExternalizer
	{
		public HeaderExternalizer() : base()
		{
		}

        public byte[] GetBytes(ProtoItem obj)
        {
			return ProtoOutput.ToBytes((ProtoItem)obj, 128);
		}
		
		public T Parse<T>(byte[] data) where T : ProtoItem
		{
			return ProtoInput.FromBytes<T>(data, (ValvivexRoot)null);
		}


    }
}

/*
 * Base for messages that read and write themselves in a protobuf-style wire format. Read loops
 * over field headers and hands each one to the subclass's ReadKey, while the static helpers and
 * DeepCopy forward to ProtoInput and ProtoOutput.
 */
using System.IO;
using valvivex;

namespace valvivex {

public abstract class ProtoItem {

    protected abstract void ReadKey (int _k, ProtoInput _input);

	public virtual void Read(ProtoInput input) {
		// A header of 0 ends the message; ReadKey must consume the value of every other key, or
		// the next header read would start mid-field.
		while (true) {
			int key = input.ReadFieldHeader();
			if (key == 0) {
				return;
			}
            ReadKey(key, input);
		}
	}

	public abstract void Write(ProtoOutput output);

    // Utility Methods

    public byte[] ToBytes( int estimateByteSize = 128 ) {
        return ProtoOutput.ToBytes (this, estimateByteSize);
    }

    public void ToStream( System.IO.Stream stream, int estimateByteSize = 128 ) {
        ProtoOutput.ToStream (this, stream, estimateByteSize);
    }

    public static T FromBytes<T>( byte[] bytes, ValvivexRoot root = null ) where T: ProtoItem {
        return ProtoInput.FromBytes<T> (bytes, root);
    }
    
    public static ProtoItem FromBytes( byte[] bytes, System.Type type, ValvivexRoot root = null ) {
        return ProtoInput.FromBytes (bytes, type, root);
    }

    public static T FromStream<T>( System.IO.Stream stream, ValvivexRoot root = null ) where T: ProtoItem {
        return ProtoInput.FromStream<T> (stream, root);
    }

    /// <summary>
    /// Copies by writing to bytes and parsing them back as the same runtime type, with no root
    /// attached.
    /// </summary>
    public virtual ProtoItem DeepCopy() {
        return ProtoInput.FromBytes (ToBytes(128), GetType(), null);
    }


}

}

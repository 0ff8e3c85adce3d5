/*
 * Parses a base64 PKCS#7 signed receipt with a small hand-written DER reader and returns one
 * IapReceipt per purchase record inside. The signed-data wrapper is peeled off to reach the
 * payload octets, which hold a set of attribute sequences. Each attribute is a type, version and
 * value triple. Attributes of type 17 carry a nested set of the same shape, which is read again
 * and mapped field by field into an IapReceipt. The reader handles definite lengths only and keeps
 * constructed or unknown elements as raw bytes, which callers re-parse as needed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace pelvotro.pangolin.iap
{
	public class ReceiptDecoder
	{
		public ReceiptDecoder() {
		}
		
		public static List<IapReceipt> Decode(string base64) {
			byte[] data = Convert.FromBase64String(base64);
			byte[] payload = ExtractPkcs7Payload(data);
			
			List<ReceiptAttribute> attributes;
			
			using (MemoryStream payloadStream = new MemoryStream(payload, false)) {
				var receiptsElement = ReadElement(payloadStream);
				attributes = ReadAttributes(receiptsElement);
			}

			var receipts = new List<IapReceipt>();
			
			foreach (var attr in attributes) {
				// Any other top-level attribute type is skipped.
				if (Convert.ToInt32(attr.type.value) == 17) {
					var iapReceipt = new IapReceipt();
					
					// The value is an octet string whose bytes are themselves a DER set of
					// attributes.
					var inApReceiptAttributesElement = ReadElement((byte[]) attr.value.value);
					var inAppReceiptAttributes = ReadAttributes(inApReceiptAttributesElement);
					
					// Inner types not listed here are ignored. A field whose type never appears
					// keeps its default, 0 or null.
					foreach (var attr2 in inAppReceiptAttributes) {
						switch (Convert.ToInt32(attr2.type.value)) {
							case 1701: 
							{
								iapReceipt.quantity = attr2.AsInteger();
								break;
							}
							case 1702: 
							{
								iapReceipt.productId = attr2.AsString();
								break;
							}
							case 1703: 
							{
								iapReceipt.transactionId = attr2.AsString();
								break;
							}
							case 1705: 
							{
								iapReceipt.originalTransactionId = attr2.AsString();
								break;
							}
							case 1704: 
							{
								iapReceipt.purchaseDate = attr2.AsDate();
								break;
							}
							case 1706: 
							{
								iapReceipt.originalPurchaseDate = attr2.AsDate();
								break;
							}
							case 1708: 
							{
								iapReceipt.expiresDate = attr2.AsDate();
								break;
							}
							case 1712: 
							{
								iapReceipt.cancellationDate = attr2.AsDate();
								break;
							}
							case 1711: 
							{
								iapReceipt.webOrderLineItemId = attr2.AsInteger();
								break;
							}
						}
						
					}
					
					receipts.Add(iapReceipt);
				}
			}
			
			return receipts;
		}
		
		private static byte[] ExtractPkcs7Payload(byte[] bytes) {
			// The value holds the top-level sequence's content: the content-type OID followed by
			// the explicit content element.
			var pkcs7Container = ReadElement(bytes);
			
			using (var pkcs7Stream = new MemoryStream((byte[]) pkcs7Container.value)) {
				// OID
				ReadElement(pkcs7Stream);
				
				// content
				var pkcs7Content = ReadElement(pkcs7Stream);
				// The explicit wrapper has a context-specific tag, so it is kept as bytes. Reading
				// those bytes yields the signed-data sequence itself.
				pkcs7Content = ReadElement((byte[]) pkcs7Content.value);
				
				using (MemoryStream pkcs7Struct = pkcs7Content.GetSubstream()) {
					// version
					ReadElement(pkcs7Struct);
					
					// digestAlgorithms
					ReadElement(pkcs7Struct);
					
					// contentInfo
					var contentInfo = ReadElement(pkcs7Struct);
					// Inside the encapsulated content info come the content type, then another
					// explicit wrapper, then the octet string that holds the receipt payload.
					using (MemoryStream contentInfoStream = contentInfo.GetSubstream()) {
						// contentType id-data
						contentInfo = ReadElement(contentInfoStream);
						
						// content
						contentInfo = ReadElement(contentInfoStream);
						
						using (MemoryStream payloadStream = contentInfo.GetSubstream()) {
							// An octet string's value is its raw bytes, which become the payload
							// returned to Decode.
							bytes = (byte[]) ReadElement(payloadStream).value;
						}
					}
				}
			}
			
			return bytes;
		}
		
		private static List<ReceiptAttribute> ReadAttributes(Element receiptsElement) {
			var attributesElements = new List<ReceiptAttribute>();
			using (MemoryStream receiptsStream = new MemoryStream((byte[]) receiptsElement.value)) {
				// Reads sibling elements until the buffer is used up. Each must be kept as bytes
				// so its children can be read by ReadReceiptAttribute.
				while (receiptsStream.Position < receiptsStream.Length) {
					Element receiptAttributeSequence = ReadElement(receiptsStream);
					attributesElements.Add(ReadReceiptAttribute((byte[]) receiptAttributeSequence.value));
				}
			}
			return attributesElements;
		}
		
		private static ReceiptAttribute ReadReceiptAttribute(byte[] data) {
			var attr = new ReceiptAttribute();
			using (MemoryStream stream = new MemoryStream(data)) {
				// The three reads consume the sequence's children in order, so swapping them
				// mislabels the fields.
				attr.type = ReadElement(stream);
				attr.version = ReadElement(stream);
				attr.value = ReadElement(stream);
			}
			return attr;
		}
		
		
		/// <summary>
		/// Used where a missing byte can't be tolerated, since ReadByte returns -1 at the end of
		/// the stream.
		/// </summary>
		private static int ReadOrDie(MemoryStream stream) {
			int b = stream.ReadByte();
			if (b == -1) {
				throw new InvalidOperationException("End of stream reached");
			}
			return b;
		}

		private static Element ReadElement(byte[] bytes) {
			using (MemoryStream stream = new MemoryStream(bytes, false)) {
				return ReadElement(stream);
			}
		}

		private static Element ReadElement(MemoryStream stream) {
			var elem = new Element();
			ReadIdentifier(stream, ref elem);
			elem.length = ReadLength(stream);
			
			// Indefinite length is rejected because the content's end can't be found without
			// parsing it.
			if (elem.length == -1) {
				throw new InvalidOperationException("Unsupported indefinite length");
			}
			
			switch (elem.tag) {
				case 2:
				{
					// Tag 2 is INTEGER, read as signed two's complement.
					elem.value = ReadInteger(stream, elem.length, true);
					break;
				}
				case 12: // UTF8String
				{
					byte[] bytes = new byte[elem.length];
					stream.Read(bytes, 0, elem.length);
					elem.value = System.Text.Encoding.UTF8.GetString(bytes);
					break;
				}
				case 0x04: // OCTET STRING
				case 16: // SET tag
				case 17: // SEQUENCE tag
				{
					byte[] bytes = new byte[elem.length];
					stream.Read(bytes, 0, elem.length);
					elem.value = bytes;
					break;
				}
				case 22: // IA5String
				{
					byte[] bytes = new byte[elem.length];
					stream.Read(bytes, 0, elem.length);
					elem.value = System.Text.Encoding.ASCII.GetString(bytes);
					break;
				}
				default:
				{
					// Unknown tags, including context-specific wrappers such as [0], still consume
					// their bytes so the stream stays aligned on the next element.
					Console.WriteLine("Tag type " + elem.tag + " not supported, consuming " + elem.length + " bytes");
					byte[] bytes = new byte[elem.length];
					stream.Read(bytes, 0, elem.length);
					elem.value = bytes;
					break;
				}
			}
			return elem;
		}

		private static IConvertible ReadInteger(MemoryStream stream, int elementLength, bool signed) {
			byte[] bytes = new byte[elementLength];
			stream.Read(bytes, 0, elementLength);
			return ReadInteger(bytes, signed);
		}
		
		private static IConvertible ReadInteger(byte[] value, bool signed) {
			IConvertible retValue;
			int length = value.Length;
			// A single byte is returned unsigned, so 0xFF gives 255 rather than -1.
			if (length == 1) {
				retValue = value[0];
			}
			else if (length <= 8) {
				long integerValue = 0;
				for (int i = 0; i < length; i++) {
					// Big-endian accumulation: bytes 0x01 0x00 give 256.
					integerValue = (integerValue << 8) + value[i];
				}
				if (signed) {
					int startCut = length << 3;
					// Shift binds looser than minus, so the mask is 1 << (8*length - 1), the sign
					// bit. For 0xFF 0x38: 65336 xor 32768 is 32568, and subtracting 32768 gives
					// -200.
					long mask = 1L << startCut - 1;
					integerValue = (integerValue ^ mask) - mask;
				}
				retValue = integerValue;
			}
			else {
				throw new InvalidOperationException("Integer too big, " + length + " bytes");
			}
			return retValue;
		}

		
		private static void ReadIdentifier(MemoryStream stream, ref Element element) {
			int n = stream.ReadByte();
			
			// The top two bits are the class, bit 5 is the constructed flag and the low five bits
			// are the tag. For example, 0x30 gives Universal, constructed, tag 16, and 0x31 gives
			// tag 17.
			element.class_ = (IdentifierClass)((n >> 6) & 3); 
			element.constructed = ((n >> 5) & 1) != 0;
			element.tag = n & 31;
			
			// Tag 31 means the number follows in base-128 bytes, with the high bit set on all but
			// the last. For example, 0x1F 0x81 0x01 gives tag 129.
			if (element.tag == 31) {
				element.tag = 0;
				bool first2 = true;
				while (first2) {
					int b = stream.ReadByte();
					element.tag = (element.tag << 7) | (b & 127);
					first2 = ((b >> 7) & 1) != 0;
				}
			}
		}
		
		
		private static int ReadLength(MemoryStream stream) {
			int b1 = ReadOrDie(stream);
			
			int retval;
			// Short form: the byte itself is the length, 0 to 127.
			if (b1 >= 0 && b1 < 128) {
				retval = b1;
			}
			else if (b1 > 128 && b1 < 255) {
				// Long form: the low seven bits count the big-endian length bytes that follow, so
				// 0x82 0x01 0x00 gives 256.
				int length = b1 & 127;
				retval = 0;
				for (int i = 0; i < length; i++) {
					retval = (retval << 8) + ReadOrDie(stream);
				}
			}
			else if (b1 == 128) {
				// 0x80 signals indefinite length, returned as -1 for ReadElement to reject.
				retval = -1;
			}
			else {
				// Only 0xFF reaches here.
				throw new InvalidOperationException("Can't happen");
			}
			
			return retval;
		}
		
		
		internal enum IdentifierClass {
			Universal = 0,
			Application = 1,
			ContextSpecific = 2,
			Private = 3,
		}
		
		/// <summary>
		/// One decoded element. value holds a byte or long for INTEGER, a string for UTF8String and
		/// IA5String, and raw content bytes otherwise.
		/// </summary>
		internal struct Element {
			internal IdentifierClass class_;
			internal bool constructed;
			internal int tag;
			internal int length;
			public object value;
			
			
			public override string ToString() {
				return "[Identifier " + class_ + " " + (constructed ? "Constructed" : "Primitive") + " tag=" + tag + (length == -1 ? " indefinite length" : " length=" + length) + " value=" + value + "]";
			}
			
			
			/// <summary>
			/// Only valid when value holds a byte array, which is the case for octet strings, tags
			/// 16 and 17 and unknown tags.
			/// </summary>
			public MemoryStream GetSubstream() {
				return new MemoryStream((byte[]) value);
			}
		}
		
		
		/// <summary>
		/// One receipt attribute. Its value element is normally an octet string whose bytes the As
		/// methods parse again.
		/// </summary>
		internal struct ReceiptAttribute {
			internal Element type;
			internal Element version;
			internal Element value;

			
			public int AsInteger() {
				IConvertible theValue = value.value as IConvertible;
				if (theValue != null) {
					theValue = ReadInteger((byte[]) value.value, true);
				}
				return Convert.ToInt32(theValue);
			}
			
			/// <summary>
			/// The value octets wrap one more DER element. A non-string inner element yields null.
			/// </summary>
			public string AsString() {
				Element element = ReadElement((byte[]) value.value);
				return element.value as string;
			}

			public DateTime? AsDate() {
				Element element = ReadElement((byte[]) value.value);
				string dateStr = element.value as string;
				
				if (string.IsNullOrEmpty(dateStr)) return null;
				
				// A string without an offset is read as UTC, and DateTime.Parse with
				// AssumeUniversal alone then converts the result to local time. Empty or
				// non-string content gives null.
				return DateTime.Parse(dateStr, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
			}
		}
		
		
		public class IapReceipt
		{
			public int quantity;
			public string productId;
			public string transactionId;
			public string originalTransactionId;
			public DateTime? purchaseDate;
			public DateTime? originalPurchaseDate;
			public DateTime? expiresDate;
			public DateTime? cancellationDate;
			public int webOrderLineItemId;
			
			
			public override string ToString() {
				return "[IapReceipt\n\tquantity=" + quantity + "\n\tproductId=" + productId + "\n\ttransactionId=" + transactionId + "\n\toriginalTransactionId=" + originalTransactionId + "\n\tpurchaseDate=" + purchaseDate + "\n\toriginalPurchaseDate=" + originalPurchaseDate + "\n\texpiresDate=" + expiresDate + "\n\tcancellationDate=" + cancellationDate + "\n\twebOrderLineItemId=" + webOrderLineItemId + "]";
			}
		}
	}
}

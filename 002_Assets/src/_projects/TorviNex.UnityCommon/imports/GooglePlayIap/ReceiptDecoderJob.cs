/*
 * Decodes a base64 receipt on a worker thread while a coroutine waits for it frame by frame,
 * giving up after three seconds. The worker writes iapReceipts or error on the job object passed
 * to it. The coroutine reads both once the thread has ended or been aborted, then logs them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using JsonFx.Json;

namespace pelvotro.pangolin.iap
{
	internal class ReceiptDecoderJob
	{
		internal string purchaseToken;
		internal List<ReceiptDecoder.IapReceipt> iapReceipts;
		internal Exception error;

		public ReceiptDecoderJob(string purchaseToken) {
			this.purchaseToken = purchaseToken;
		}

		public IEnumerator RunDecode() {
			var thread = new Thread(DoDecode);
			
			thread.Start(this);
			
			var timeoutAt = DateTime.Now.AddSeconds(3);
			while (thread.IsAlive) {
				if (DateTime.Now > timeoutAt) {
					// After an abort, iapReceipts may still be null when it is logged below.
					thread.Abort();
					break;
				}
				yield return null;
			}
			
			Logger.InfoCh("iap", "Decoded receipts", JsonWriter.Serialize(iapReceipts, new JsonWriterSettings { PrettyPrint = true }));
			
			if (error != null) {
				Logger.ErrorCh("iap", -1, "Error decoding receipts ", error.GetType(), error.Message, error.StackTrace);
			}
		}

		/// <summary>
		/// Thread entry point
		/// </summary>
		internal static void DoDecode(object jobObj) {
			var job = (ReceiptDecoderJob) jobObj;

			try {
				job.iapReceipts = ReceiptDecoder.Decode(job.purchaseToken);
			}
			catch (Exception e) {
				job.error = e;
			}
		}
	}
}

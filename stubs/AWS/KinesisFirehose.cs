// Stand-in for Amazon Kinesis Firehose in the AWS Mobile SDK for Unity (Amazon.KinesisFirehose and its Model):
// the service is not reachable, so every PutRecordAsync answers, on the next frame, with an exception. The
// records it was handed are kept (the latest 1000) so a run can show what the game would have sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Amazon.KinesisFirehose.Model;
using Amazon.Runtime;
using UnityEngine;

namespace Amazon.KinesisFirehose
{
    public interface IAmazonKinesisFirehose
    {
        void PutRecordAsync(PutRecordRequest request, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback);
    }

    public class AmazonKinesisFirehoseConfig
    {
        public RegionEndpoint RegionEndpoint { get; set; }
    }

    public class AmazonKinesisFirehoseClient : IAmazonKinesisFirehose
    {
        static readonly List<string> sent = new List<string>();

        /// <summary>The text of the records handed to any client, oldest first (stream name, a tab, the data).</summary>
        public static IList<string> RecordsSent { get { return sent.AsReadOnly(); } }

        readonly AmazonKinesisFirehoseConfig config;

        public AmazonKinesisFirehoseClient(AWSCredentials credentials, AmazonKinesisFirehoseConfig config)
        {
            this.config = config ?? new AmazonKinesisFirehoseConfig();
        }

        public void PutRecordAsync(PutRecordRequest request, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback)
        {
            var data = request != null && request.Record != null ? request.Record.Data : null;
            sent.Add((request != null ? request.DeliveryStreamName : null) + "\t" + (data != null ? Encoding.UTF8.GetString(data.ToArray()) : string.Empty));
            if (sent.Count > 1000) sent.RemoveAt(0);
            var region = config.RegionEndpoint != null ? config.RegionEndpoint.SystemName : "no region";
            var error = new System.Net.Http.HttpRequestException("Kinesis Firehose (" + region + ") is not reachable from this device");
            EngineLoop.StartCoroutine(Answer(callback, new AmazonServiceResult<PutRecordRequest, PutRecordResponse>(request, null, error)));
        }

        static IEnumerator Answer(AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AmazonServiceResult<PutRecordRequest, PutRecordResponse> result)
        {
            yield return null;
            if (callback != null) callback(result);
        }
    }
}

namespace Amazon.KinesisFirehose.Model
{
    public class Record
    {
        public MemoryStream Data { get; set; }
    }

    public class PutRecordRequest
    {
        public string DeliveryStreamName { get; set; }
        public Record Record { get; set; }
    }

    public class PutRecordResponse { }
}

/*
 * Sends a batch of JSON event strings to a Kinesis Firehose delivery stream as a single record,
 * with one event per line. Unless a client is injected through the constructor, one is created on
 * the first Send using Cognito credentials. The callback receives true, or false with the
 * exception message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentity.Model;
using Amazon.KinesisFirehose.Model;
using Amazon.Runtime;
using Amazon.KinesisFirehose;
using Amazon.Runtime.Internal;

public class KinesisFirehoseEventDispatcher : IEventDispatcher
{
    IAmazonKinesisFirehose client;
    StringBuilder eventBuilder;

    /// <summary>
    /// These are defaults. KinesisFirehoseAnalyticsImplementation overwrites all three before any
    /// Send.
    /// </summary>
    public string CognitoIdentityPool = "YOUR_COGNITO_IDENTITY_POOL_ID";
    public RegionEndpoint CognitoRegion = RegionEndpoint.USEast1;
    public string KinesisDeliveryStreamName = "pangolin";

    public KinesisFirehoseEventDispatcher()
    {

    }

    public KinesisFirehoseEventDispatcher(IAmazonKinesisFirehose client)
    {
        this.client = client;
    }

    public void Send(List<string> events, Action<bool, string> callback)
    {
        if (this.client == null)
        {
            // The client is created lazily, so the three public fields must be set before the
            // first Send.
            this.CreateKinesisClient();
        }

        this.BuildEventMesssage(events);

        // An empty batch (a null list, no items, or only null or empty strings) skips Firehose and
        // reports success immediately, so the caller drops the batch.
        if (this.eventBuilder.Length > 0)
        {
            byte[] d = Encoding.UTF8.GetBytes(this.eventBuilder.ToString());
            // The builder is emptied once its text has been encoded.
            this.eventBuilder.Length = 0;

            Amazon.KinesisFirehose.Model.PutRecordRequest request = new Amazon.KinesisFirehose.Model.PutRecordRequest();
            request.DeliveryStreamName = this.KinesisDeliveryStreamName;
            request.Record = new Amazon.KinesisFirehose.Model.Record();
            request.Record.Data = new MemoryStream(d);

            // The SDK reports completion through this callback. Any exception on the result counts
            // as a failure.
            this.client.PutRecordAsync(request, (AmazonServiceResult<PutRecordRequest, PutRecordResponse> responseObject) =>
                {
                    if (callback != null)
                    {
                        if (responseObject.Exception != null)
                        {
                            callback(false, responseObject.Exception.Message);
                        }
                        else
                        {
                            callback(true, null);
                        }
                    }
                });
        }
        else if (callback != null)
        {
            callback(true, null);
        }
    }

    void CreateKinesisClient()
    {
        AmazonKinesisFirehoseConfig config = new AmazonKinesisFirehoseConfig();
        // The Firehose client's region is fixed here, while the Cognito credentials use
        // CognitoRegion.
        config.RegionEndpoint = RegionEndpoint.USEast1;

        this.client = new AmazonKinesisFirehoseClient(
            new CognitoAWSCredentials(
            this.CognitoIdentityPool,
            this.CognitoRegion),
            config);
    }

    private void BuildEventMesssage(List<string> events)
    {
        this.eventBuilder = new StringBuilder();

        if (events != null)
        {
            for (int i = 0; i < events.Count; i++)
            {
                string eventJson = events[i];
                if (!String.IsNullOrEmpty(eventJson))
                {
                    // AppendLine puts a newline after each event, so one record holds many
                    // newline-separated JSON objects.
                    this.eventBuilder.AppendLine(eventJson);
                }
            }
        }
    }
}

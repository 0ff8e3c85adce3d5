using UnityEngine;
using System.Collections.Generic;

public abstract class PerformanceAnalytics
{
    private int NumSamplesRecorded;
    private float MinFps;
    private float MaxFps;
    private float AverageFps;
    private const int NumTranstionSamples = 2;
    private Dictionary<string, SceneTransitionSample> SceneTransitionSamples = new Dictionary<string, SceneTransitionSample>();
    private const int FPS_UNDER_10 = 0;
    private const int FPS_10_15 = 1;
    private const int FPS_15_20 = 2;
    private const int FPS_20_25 = 3;
    private const int FPS_25_30 = 4;
    private const int FPS_30_35 = 5;
    private const int FPS_35_40 = 6;
    private const int FPS_40_45 = 7;
    private const int FPS_45_50 = 8;
    private const int FPS_50_55 = 9;
    private const int FPS_55_60 = 10;
    private const int FPS_OVER_60 = 11;
    private const int NUM_FPS_BUCKETS = 12;
    private float[] FpsBuckets;
    private float AppStartupTime;
    private bool HaveReportedStartupTime;
    private float SceneTransitionStartTime;
    private float InitialBatteryLevel;
    private float InitialTemperature;

    private class SceneTransitionSample
    {
        public string Name;
        public float FirstDuration;

        public int SamplesCount;
        public float TotalDuration;

        public bool HaveReportedFirstTime;
        public bool HaveReportedAverage;
    }

    protected PerformanceAnalytics()
    {
    }

    public void AppStartupComplete()
    {
        AppStartupTime = Time.time;
    }

    public void SendAppStartupEvent()
    {
        if(!HaveReportedStartupTime)
        {
            HaveReportedStartupTime = true;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["attributes:startup_duration"] = AppStartupTime.ToString();
            Analytics.TrackEvent("performance_startup", parameters);
        }
    }

    public void StartSceneTransition(string transitionId)
    {
        SceneTransitionStartTime = Time.time;
    }

    public void CompleteSceneTransition(string transitionId)
    {
        if (!SceneTransitionSamples.ContainsKey(transitionId))
        {
            SceneTransitionSamples[transitionId] = new SceneTransitionSample();
            SceneTransitionSamples[transitionId].Name = transitionId;
        }

        SceneTransitionSample sceneTransitionSample = SceneTransitionSamples[transitionId];
        if(sceneTransitionSample.SamplesCount >= NumTranstionSamples)
        {
            return;
        }

        if(sceneTransitionSample.FirstDuration == 0.0f)
        {
            sceneTransitionSample.FirstDuration = Time.time - SceneTransitionStartTime;
        }
        else
        {
            sceneTransitionSample.SamplesCount++;
            sceneTransitionSample.TotalDuration += Time.time - SceneTransitionStartTime;
        }
    }

    public virtual void StartSession()
    {
        NumSamplesRecorded = 0;
        MinFps = 99999.0f;
        MaxFps = 0;
        AverageFps = 0;
        FpsBuckets = new float[NUM_FPS_BUCKETS];
        GetDeviceSensorReadings(out InitialBatteryLevel, out InitialTemperature);
    }

    public void EndSessionAndReport()
    {
        float batteryLevel;
        float temperature;
        GetDeviceSensorReadings(out batteryLevel, out temperature);

        AverageFps /= NumSamplesRecorded;

        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            AddCommonParameters(parameters);
            parameters["attributes:num_samples"] = NumSamplesRecorded.ToString();
            parameters["attributes:min_fps"] = MinFps.ToString();
            parameters["attributes:max_fps"] = MaxFps.ToString();
            parameters["attributes:average_fps"] = AverageFps.ToString();
            parameters["attributes:initial_battery"] = InitialBatteryLevel.ToString();
            parameters["attributes:final_battery"] = batteryLevel.ToString();
            parameters["attributes:battery_delta"] = (batteryLevel - InitialBatteryLevel).ToString();
            parameters["attributes:initial_temperature"] = InitialTemperature.ToString();
            parameters["attributes:final_temperature"] = temperature.ToString();
            parameters["attributes:temperature_delta"] = (temperature - InitialTemperature).ToString();
            Analytics.TrackEvent("performance", parameters);
        }

        foreach (SceneTransitionSample sceneTransitionSample in SceneTransitionSamples.Values)
        {
            if(!sceneTransitionSample.HaveReportedFirstTime)
            {
                sceneTransitionSample.HaveReportedFirstTime = true;
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                AddCommonParameters(parameters);
                parameters["attributes:loading_transition_id"] = sceneTransitionSample.Name;
                parameters["attributes:loading_transition_first_duration"] = sceneTransitionSample.FirstDuration.ToString();
                Analytics.TrackEvent("performance_loading", parameters);
            }

            if (sceneTransitionSample.SamplesCount >= NumTranstionSamples && !sceneTransitionSample.HaveReportedAverage)
            {
                sceneTransitionSample.HaveReportedAverage = true;
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                AddCommonParameters(parameters);
                parameters["attributes:loading_transition_id"] = sceneTransitionSample.Name;
                parameters["attributes:loading_transition_average_duration"] = (sceneTransitionSample.TotalDuration / sceneTransitionSample.SamplesCount).ToString();
                Analytics.TrackEvent("performance_loading", parameters);
            }
        }

        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            AddCommonParameters(parameters);
            parameters["attributes:fps_bucket_00_10"] = (FpsBuckets[FPS_UNDER_10] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_10_15"] = (FpsBuckets[FPS_10_15] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_15_20"] = (FpsBuckets[FPS_15_20] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_20_25"] = (FpsBuckets[FPS_20_25] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_25_30"] = (FpsBuckets[FPS_25_30] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_30_35"] = (FpsBuckets[FPS_30_35] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_35_40"] = (FpsBuckets[FPS_35_40] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_40_45"] = (FpsBuckets[FPS_40_45] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_45_50"] = (FpsBuckets[FPS_45_50] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_50_55"] = (FpsBuckets[FPS_50_55] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_55_60"] = (FpsBuckets[FPS_55_60] / NumSamplesRecorded).ToString();
            parameters["attributes:fps_bucket_60_plus"] = (FpsBuckets[FPS_OVER_60] / NumSamplesRecorded).ToString();
            Analytics.TrackEvent("performance_fps_buckets", parameters);
        }
    }

    public void Tick()
    {
        float fps = 1.0f / Time.unscaledDeltaTime;

        if (fps < MinFps)
            MinFps = fps;

        if (fps > MaxFps)
            MaxFps = fps;

        AverageFps += fps;

        if (fps <= 10.0f)
        {
            FpsBuckets[FPS_UNDER_10]++;
        }
        else if (fps <= 15.0f)
        {
            FpsBuckets[FPS_10_15]++;
        }
        else if (fps <= 20.0f)
        {
            FpsBuckets[FPS_15_20]++;
        }
        else if (fps <= 25.0f)
        {
            FpsBuckets[FPS_20_25]++;
        }
        else if (fps <= 30.0f)
        {
            FpsBuckets[FPS_25_30]++;
        }
        else if (fps <= 35.0f)
        {
            FpsBuckets[FPS_30_35]++;
        }
        else if (fps <= 40.0f)
        {
            FpsBuckets[FPS_35_40]++;
        }
        else if (fps <= 45.0f)
        {
            FpsBuckets[FPS_40_45]++;
        }
        else if (fps <= 50.0f)
        {
            FpsBuckets[FPS_45_50]++;
        }
        else if (fps <= 55.0f)
        {
            FpsBuckets[FPS_50_55]++;
        }
        else if (fps <= 60.0f)
        {
            FpsBuckets[FPS_55_60]++;
        }
        else
        {
            FpsBuckets[FPS_OVER_60]++;
        }

        NumSamplesRecorded++;
    }

    public static void GetDeviceSensorReadings(out float batteryLevel, out float temperature)
    {
        batteryLevel = 0.0f;
        temperature = 0.0f;

        #if UNITY_ANDROID && !UNITY_EDITOR
        try
        {
            using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                if (unityPlayerClass != null)
                {
                    using (AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        if (activity != null)
                        {
                            using (AndroidJavaObject intentFilter = new AndroidJavaObject("android.content.IntentFilter", "android.intent.action.BATTERY_CHANGED"))
                            {
                                using (AndroidJavaObject intent = activity.Call<AndroidJavaObject>("registerReceiver", null, intentFilter))
                                {
                                    int level = intent.Call<int>("getIntExtra", "level", -1);
                                    int scale = intent.Call<int>("getIntExtra", "scale", -1);
                                    if (level != -1 && scale != -1)
                                    {
                                        batteryLevel = ((float)level / (float)scale) * 100.0f;
                                    }

                                    int temp = intent.Call<int>("getIntExtra", "temperature", -1);
                                    if (temp != -1)
                                    {
                                        temperature = ((float)temp / 10.0f);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch
        {
        }
        #endif
    }

    public abstract void AddCommonParameters(Dictionary<string, object> parameters);
}

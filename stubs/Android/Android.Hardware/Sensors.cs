// Stand-in for Android.Hardware sensors (Mono.Android): the accelerometer gives the values the
// device sends (a shake) to the registered listeners.
using System.Collections.Generic;

namespace Android.Hardware
{
    public enum SensorType { Accelerometer = 1, MagneticField = 2, Orientation = 3, Gyroscope = 4 }
    public enum SensorDelay { Fastest = 0, Game = 1, Ui = 2, Normal = 3 }
    public enum SensorStatus { Unreliable = 0, AccuracyLow = 1, AccuracyMedium = 2, AccuracyHigh = 3 }

    public class Sensor : Java.Lang.Object
    {
        internal Sensor(SensorType aType) { Type = aType; }
        public SensorType Type { get; private set; }
        public string Name { get { return "StandIn " + Type; } }
    }

    public class SensorEvent : Java.Lang.Object
    {
        public Sensor Sensor { get; internal set; }
        public IList<float> Values { get; internal set; }
        public long Timestamp { get; internal set; }
        public SensorStatus Accuracy { get; internal set; }
    }

    public interface ISensorEventListener : Android.Runtime.IJavaObject
    {
        void OnAccuracyChanged(Sensor aSensor, SensorStatus aAccuracy);
        void OnSensorChanged(SensorEvent aEvent);
    }

    public class SensorManager : Java.Lang.Object
    {
        static readonly Sensor sAccelerometer = new Sensor(SensorType.Accelerometer);
        readonly List<(ISensorEventListener listener, Sensor sensor)> mListeners = new List<(ISensorEventListener, Sensor)>();

        /// <summary>
        /// Only the accelerometer exists here, and every other type gives null, as Android does for
        /// a sensor the device lacks.
        /// </summary>
        public Sensor GetDefaultSensor(SensorType aType) { return aType == SensorType.Accelerometer ? sAccelerometer : null; }

        /// <summary>
        /// The delay is ignored, and readings arrive only when Deliver is called.
        /// </summary>
        public bool RegisterListener(ISensorEventListener aListener, Sensor aSensor, SensorDelay aDelay)
        {
            if (aSensor == null) return false;
            lock (mListeners) mListeners.Add((aListener, aSensor));
            return true;
        }

        public void UnregisterListener(ISensorEventListener aListener) { lock (mListeners) mListeners.RemoveAll(l => l.listener == aListener); }
        public void UnregisterListener(ISensorEventListener aListener, Sensor aSensor) { lock (mListeners) mListeners.RemoveAll(l => l.listener == aListener && l.sensor == aSensor); }

        /// <summary>Sends one reading of the sensor type to its listeners (call on the main looper). Returns how many got it.</summary>
        public int Deliver(SensorType aType, float[] aValues)
        {
            (ISensorEventListener listener, Sensor sensor)[] targets;
            lock (mListeners) targets = mListeners.FindAll(l => l.sensor.Type == aType).ToArray();
            foreach (var t in targets)
                t.listener.OnSensorChanged(new SensorEvent { Sensor = t.sensor, Values = aValues, Timestamp = System.Environment.TickCount64 * 1000000, Accuracy = SensorStatus.AccuracyHigh });
            return targets.Length;
        }
    }
}

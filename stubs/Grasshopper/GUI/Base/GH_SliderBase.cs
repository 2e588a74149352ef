// Stand-in for the Grasshopper host: the value part of a number slider. Only the members the
// plug-ins call.
using System;

namespace Grasshopper.GUI.Base
{
    public enum GH_SliderAccuracy { Float, Integer, Even, Odd }

    public class GH_SliderEventArgs : EventArgs
    {
        public GH_SliderEventArgs(decimal value)
        {
            Value = value;
        }

        public decimal Value { get; }
    }

    public class GH_SliderBase
    {
        private decimal _value;

        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; } = 1;
        public int DecimalPlaces { get; set; } = 3;
        public GH_SliderAccuracy Type { get; set; }

        public event EventHandler<GH_SliderEventArgs> ValueChanged;

        /// <summary>Kept inside the domain and rounded to the slider's accuracy.</summary>
        public decimal Value
        {
            get { return _value; }
            set
            {
                var places = Type == GH_SliderAccuracy.Float ? DecimalPlaces : 0;
                var newValue = Math.Round(Math.Max(Minimum, Math.Min(Maximum, value)), places, MidpointRounding.AwayFromZero);
                if (newValue == _value)
                    return;
                _value = newValue;
                ValueChanged?.Invoke(this, new GH_SliderEventArgs(newValue));
            }
        }
    }
}

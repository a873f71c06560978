/*
 * Reads and writes named string or boolean preferences; each read takes a caller-supplied default
 * value.
 */
namespace Nordator.Mobile.SmartMeasure.API
{
    public interface ISettingsProvider
    {
        string GetPreferenceValue(string name, string defaultVal);

        bool GetPreferenceValue(string name, bool defaultVal);

        void SetPreferenceValue(string name, string value);

        void SetPreferenceValue(string name, bool value);
    }
}

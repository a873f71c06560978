using Nordator.Mobile.Components;
using System;

namespace Nordator.Mobile.SmartMeasure.API
{
    public sealed class SettingsProvider
    {
        static SettingsProvider _instance;

        ISettingsProvider _platformPrefImpl;

        ImageSizes _imageSize;

        DimensionUnit _unit;

        public SettingsProvider()
        {
        }

        /// <summary>
        /// Created on first access. The public constructor still allows other instances, and each
        /// of those needs its own Init.
        /// </summary>
        public static SettingsProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SettingsProvider();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Must be called before any persisted property is read or written, because those
        /// properties go straight to _platformPrefImpl.
        /// </summary>
        public void Init(ISettingsProvider platformPrefImpl)
        {
            _platformPrefImpl = platformPrefImpl;
        }
        /// <summary>
        /// The name of the connected Distance Measurement device
        /// </summary>
        public string BluetoothDeviceName
        {
            // Kept in memory only, so it is empty again after a restart. The same holds for
            // InstPath and LastImage.
            get;
            set;
        }
        /// <summary>
        /// The value of the measurement unit to use.
        /// </summary>
        public string MeasureUnit
        {
            get { return _platformPrefImpl.GetPreferenceValue("measureUnit", "metric"); }
            set { _platformPrefImpl.SetPreferenceValue("measureUnit", value); }
        }
        /// <summary>
        /// The URL of the Nordator service to use
        /// </summary>
        public string ServiceURL
        {
            get
            {
                return _platformPrefImpl.GetPreferenceValue("serviceURL", "http://api.service.example/v4/AppWebservice/AppWebservice.asmx");
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue("serviceURL", value);
            }
        }
        /// <summary>
        /// The ticket of the currently connected user on the Nordator service
        /// </summary>
        public string TicketID
        {
            get
            {
                return _platformPrefImpl.GetPreferenceValue("ticketID", String.Empty);
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue(
                    "ticketID",
                    value
                );
            }
        }
        /// <summary>
        /// The current version of the Nordator service used
        /// </summary>
        public string Version
        {
            get
            {
                return _platformPrefImpl.GetPreferenceValue("version", String.Empty);
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue(
                    "version",
                    value
                );
            }
        }
        /// <summary>
        /// The state of sending feedbacks. If true, the user's feedbacks regarding the use of the application, or dimension measurement issues are sent to the Nordator webservice
        /// </summary>
        public bool SendFeedback
        {
            get
            {
                // The default is false, so feedback is sent only after the user has opted in.
                return _platformPrefImpl.GetPreferenceValue("sendFeedback", false);
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue("sendFeedback", value);
            }
        }

        /// <summary>
        /// The address of the distance measurement device
        /// </summary>
        public string MeasureDeviceAddr
        {
            get
            {
                return _platformPrefImpl.GetPreferenceValue("measureDeviceAddr", String.Empty);
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue("measureDeviceAddr", value);
            }
        }
        /// <summary>
        /// The name of the distance measurement device
        /// </summary>
        public string MeasureDevice
        {
            get
            {
                return _platformPrefImpl.GetPreferenceValue("measureDevice",String.Empty);
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue("measureDevice", value);
            }
        }
        /// <summary>
        /// The threshold to trigger the update on a dimension after its measurement
        /// </summary>
        public float DimensionChangeThreshold
        {
            get
            {
                var returnValue = 0f;
                // Text that can't be parsed yields 0. TryParse and the setter's ToString both use
                // the current culture, so a value stored under one culture, such as "0,5", may not
                // parse under another and then reads as 0.
                if (!Single.TryParse(_platformPrefImpl.GetPreferenceValue("DimensionChangeThreshold","0"), out returnValue))
                    returnValue = 0F;

                return returnValue;
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue("DimensionChangeThreshold", value.ToString());
            }
        }
        /// <summary>
        /// If true, display the conversion of the px value in the current images displayed in the application
        /// </summary>
        public bool ElementDimensionInSiteDim
        {
            get
            {
                return _platformPrefImpl.GetPreferenceValue("ElementDimensionInSiteDim", false);
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue("ElementDimensionInSiteDim", value);
            }
        }
        /// <summary>
        /// If true, the profile colours are displayed
        /// </summary>
        public bool DisplayProfileColours
        {
            get
            {
                // The default is true, so profile colours show until the user turns them off.
                return _platformPrefImpl.GetPreferenceValue("DisplayProfileColours", true);
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue("DisplayProfileColours", value);
            }
        }
        /// <summary>
        /// If true, dimensions are displayed on the different images of the application
        /// </summary>
        public bool DisplayElementDim
        {
            get
            {
                // The default is true, so dimensions show until the user turns them off.
                return _platformPrefImpl.GetPreferenceValue("DisplayElementDim", true);
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue("DisplayElementDim", value);
            }
        }
        /// <summary>
        /// The size of the images displayed in the application, as a lowerCase string
        /// </summary>
        public string ImgSize
        {
            get
            {
                // The "small" default matches the fallback branch of ImageSize, so both properties
                // agree when nothing has been stored.
                return _platformPrefImpl.GetPreferenceValue("imgSize", "small");
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue("imgSize", value);
            }
        }
        /// <summary>
        /// The size of the images displayed in the application, as an <see cref="ImageSizes"/> enum value
        /// </summary>
        public ImageSizes ImageSize
        {
            get
            {
                // Reads the same "imgSize" key as ImgSize. Matching is case-sensitive, so only the
                // exact lowercase texts select Medium, Big or Original, and any other or missing
                // text gives Small.
                switch (_platformPrefImpl.GetPreferenceValue("imgSize", "small"))
                {
                    case "medium":
                        // Each read rebuilds the field from the stored text, so the field only
                        // ever holds the result of the last read or set.
                        _imageSize = ImageSizes.Medium;
                        break;
                    case "big":
                        _imageSize = ImageSizes.Big;
                        break;
                    case "original":
                        _imageSize = ImageSizes.Original;
                        break;
                    default:
                        _imageSize = ImageSizes.Small;
                        break;
                }
                return _imageSize;
            }
            set
            {
                _imageSize = value;
                _platformPrefImpl.SetPreferenceValue("imgSize", value.ToString().ToLower());
            }
        }
        /// <summary>
        /// The measurement system used for distances, as a <see cref="DimensionUnit"/>
        /// </summary>
        public DimensionUnit MeasurementSystem
        {
            get
            {
                // Both "inch" and "imperial" map to Inch, and anything else, including no stored
                // value, gives Metric. This reads the stored "measureUnit" key that MeasureUnit
                // writes.
                switch (_platformPrefImpl.GetPreferenceValue("measureUnit", "metric"))
                {
                    case "inch":
                    case "imperial":
                        _unit = DimensionUnit.Inch;
                        break;
                    default:
                        _unit = DimensionUnit.Metric;
                        break;
                }
                return _unit;
            }
            set
            {
                _unit = value;
                _platformPrefImpl.SetPreferenceValue("measureUnit", value == DimensionUnit.Inch ? "inch" : "metric");
            }
        }
        /// <summary>
        /// The path of the main (load) folder of files on the measurement device
        /// </summary>
        public string InstPath
        {
            get;
            set;
        }
        /// <summary>
        /// The last picture taken on the measurement device
        /// </summary>
        public String LastImage
        {
            get;
            set;
        }
        /// <summary>
        /// The date and time of the lastupdate of the sd-card data
        /// </summary>
        public String LastUpdate
        {
            get
            {
                // The default is null rather than empty, so null means no update has been recorded
                // yet.
                return _platformPrefImpl.GetPreferenceValue("lastUpdate", null);
            }
            set
            {
                _platformPrefImpl.SetPreferenceValue("lastUpdate", value);
            }
        }

    }
}

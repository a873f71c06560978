/*
 * Reports app usage events to Xamarin Insights through one shared instance. Each public method
 * turns its arguments into a fixed event name and a string dictionary of properties, using the
 * constant strings below, and hands both to SendInformationToInsights. That method forwards the
 * event only when Insights is initialized and the feedback setting is on. Some enum cases send
 * nothing at all. No state is kept between calls beyond the single instance, so the methods can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using Xamarin;

namespace Nordator.Mobile.SmartMeasure.API
{
    public sealed class InsightsLogger
    {
        #region Singleton
        /// <summary>
        /// Built once by the static initializer; with the constructor private, GetInsightsLogger is
        /// the only way to obtain an instance.
        /// </summary>
        private static readonly InsightsLogger _insightsLogger = new InsightsLogger();
        private InsightsLogger()
        {
        }
        public static InsightsLogger GetInsightsLogger()
        {
            return _insightsLogger;
        }
        #endregion

        #region Strings
        
        /// <summary>
        /// These texts are the event names and property keys and values that appear in Insights, so
        /// editing one changes what gets reported from then on.
        /// </summary>
        private const string MeasurementSourceString = "Measurement Source";
        private const string MeasurementSourceDeviceString = "Measurement Source: Device";
        private const string MeasurementSourceManuallyString = "Measurement Source: Manually";
        private const string MeasurementModeAutoString = "Measurement Mode: Automatically";
        private const string MeasurementModeManuallyString = "Measurement Mode: Manually";
        private const string EventTypeZoomedHeadString = "Zoom-Event";
        private const string EventTypeZoomedScaleString = "Scale";
        private const string PictureChosenHeadString = "Picture set";
        private const string PictureChosenCameraString = "Picture taken by camera";
        private const string PictureChosenGalleryString = "Picture chosen from gallery";
        private const string PictureChosenPreviousString = "Previous picture set to current";
        private const string ControllerEventString = "ViewController opened";
        private const string ControllerMeasurementImageViewString = "Entered MeasurementImageView";
        private const string ControllerBockViewString = "Entered BockView";
        private const string ControllerElementViewString = "Entered ElementView";
        private const string ControllerAdditionalViewString = "Entered AdditionalView";
        private const string ProjectUploadedString = "Project uploaded";
        private const string ProjectUpdatedString = "Projects updated";
        #endregion

        /// <summary>
        /// TrackInformation uses this, together with MeasurementMode, to choose which property key
        /// and value to send.
        /// </summary>
        public enum MeasurementSource
        {
            Device,
            Manually
        };

        public enum MeasurementMode
        {
            Auto,
            Manually
        };

        public enum EventType
        {
            Zoomed,
            ArrowDrawn,
            TextWritten,
            PictureScrolled
        };

        public enum PictureSource
        {
            Camera,
            Gallery,
            Previous
        };

        public enum Controller
        {
            MeasurementImageView,
            BockView,
            ElementView,
            AdditionalView
        }

        #region Insights
        
        /// <summary>
        /// Numbers are sent as text through ToString, so the double duration is formatted with the
        /// current culture; for example, 2.5 may arrive as "2,5". With successful false and no
        /// error given, Status is "Upload failed" and Error is "none".
        /// </summary>
        public void ProjectUploaded(string guid, double duration, int instanceCount, int imgCount, bool successful, String error = "none")
        {
            string uploadString = successful ? "Upload succeeded" : "Upload failed"; 
            // The collection initializer calls Add for each pair, so a repeated key here would
            // throw at runtime instead of overwriting the earlier pair.
            SendInformationToInsights(ProjectUploadedString, new Dictionary<string, string>
            {
                { "GUID", guid },
                { "Duration", duration.ToString() },
                { "Instace-Count", instanceCount.ToString() },
                { "Image-Count", imgCount.ToString() }, 
                { "Status", uploadString },
                { "Error", error }
            });
        }

        /// <summary>
        /// The Error default differs from ProjectUploaded's "none", so the two events report an
        /// absent error differently. Only the Status text depends on successful; every other
        /// property is sent as given.
        /// </summary>
        public void ProjectUpdated(double duration, int instanceCount, int positionCount, int totalProjects, int downloadedProjects, bool successful, String error = "")
        {
            string updateString = successful ? "Update succeeded" : "Update failed";
            SendInformationToInsights(ProjectUpdatedString, new Dictionary<string, string>
            {
                { "Total projects", totalProjects.ToString() },
                { "Downloaded projects", downloadedProjects.ToString() },
                { "Instace-Count of downloaded projects", instanceCount.ToString() },
                { "Position-Count of downloaded projects", positionCount.ToString() },
                { "Duration", duration.ToString() }, 
                { "Status", updateString },
                { "Error", error }
            });
        }

        /// <summary>
        /// Every source goes under the single "Picture set" event, with the source carried as a
        /// property key and an empty value. An undefined value, for example (PictureSource)5, falls
        /// to default and sends nothing.
        /// </summary>
        public void PictureChosen(PictureSource source)
        {
            switch (source)
            {
                case PictureSource.Camera:
                    SendInformationToInsights(PictureChosenHeadString, new Dictionary<string, string>
                    {
                        {PictureChosenCameraString, string.Empty}
                    });
                    break;
                case PictureSource.Gallery:
                    SendInformationToInsights(PictureChosenHeadString, new Dictionary<string, string>
                    {
                        {PictureChosenGalleryString, string.Empty}
                    });
                    break;
                case PictureSource.Previous:
                    SendInformationToInsights(PictureChosenHeadString, new Dictionary<string, string>
                    {
                        {PictureChosenPreviousString, string.Empty}
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// All four controllers share the "ViewController opened" event and differ only in the
        /// property key; val is the value and becomes "Placeholder" when the caller omits it.
        /// </summary>
        public void EnterViewController(Controller controller, string val = "Placeholder")
        {
            switch (controller)
            {
                case Controller.MeasurementImageView:
                    SendInformationToInsights(ControllerEventString, new Dictionary<string, string>
                    {
                        {ControllerMeasurementImageViewString, val}
                    });
                    break;
                case Controller.BockView:
                    SendInformationToInsights(ControllerEventString, new Dictionary<string, string>
                    {
                        {ControllerBockViewString, val}
                    });
                    break;
                case Controller.ElementView:
                    SendInformationToInsights(ControllerEventString, new Dictionary<string, string>
                    {
                        {ControllerElementViewString, val}
                    });
                    break;
                case Controller.AdditionalView:
                    SendInformationToInsights(ControllerEventString, new Dictionary<string, string>
                    {
                        {ControllerAdditionalViewString, val}
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only three combinations are ever reported, because a Manually source always reports
        /// manual mode whatever mode is passed. For example, (Manually, Auto) sends "Measurement
        /// Source: Manually" with "Measurement Mode: Manually".
        /// </summary>
        public void TrackInformation(MeasurementSource source, MeasurementMode mode)
        {
            switch (source)
            {
                case MeasurementSource.Device:
                    // Any mode other than Auto, including an undefined cast value, reports manual
                    // mode for a Device source.
                    if (mode == MeasurementMode.Auto)
                    {
                        SendInformationToInsights(MeasurementSourceString, new Dictionary<string, string>
                        {
                            {MeasurementSourceDeviceString, MeasurementModeAutoString}
                        });
                    }
                    else
                    {
                        SendInformationToInsights(MeasurementSourceString, new Dictionary<string, string>
                        {
                            {MeasurementSourceDeviceString, MeasurementModeManuallyString}
                        });
                    }
                    break;
                case MeasurementSource.Manually:
                        SendInformationToInsights(MeasurementSourceString, new Dictionary<string, string>
                        {
                            {MeasurementSourceManuallyString, MeasurementModeManuallyString}
                        });
                    break;
                default:
                    break;
                 
            }
        }
        /// <summary>
        /// Only Zoomed produces an event, with val sent as the "Scale" property. The other event
        /// types are accepted here but report nothing.
        /// </summary>
        public void TrackInformation(EventType eventType, String val)
        {
            switch (eventType)
            {
                case EventType.Zoomed:
                    SendInformationToInsights(EventTypeZoomedHeadString, new Dictionary<string, string>
                    {
                        {EventTypeZoomedScaleString, val}
                    });
                    break;
                case EventType.ArrowDrawn:
                    break;
                case EventType.TextWritten:
                    break;
                case EventType.PictureScrolled:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tracking is skipped when Insights is not initialized or feedback is off, so events
        /// raised before initialization are dropped rather than queued.
        /// </summary>
        private static void SendInformationToInsights(String trackedEvent, Dictionary<String, String> dict)
        {
            if (Insights.IsInitialized && SettingsProvider.Instance.SendFeedback)
            {
                Insights.Track(trackedEvent, dict);
            }
        }
        #endregion
    }
}

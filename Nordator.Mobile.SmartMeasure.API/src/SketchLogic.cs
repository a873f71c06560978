/*
 * Holds the project, position and instance for a sketch and owns the current SketchXML.
 * LoadSketchFromFile replaces the sketch from an XML file and raises OnSetImage. RenewSketchXML
 * rebuilds the sketch's drawn objects, and SaveToFile writes the sketch out. The sketch starts
 * null, so SaveToFile before a successful load throws NullReferenceException.
 */
using Nordator.Mobile.SmartMeasure.Data;
using System;
using System.Collections.Generic;

namespace Nordator.Mobile.SmartMeasure.API
{
    public class SketchLogic
    {

        #region Fields

        private Project _project;

        private Instance _instance;

        private Position _position;

        /// <summary>
        /// Null until a load succeeds; the previous sketch is disposed here whenever a new one
        /// replaces it.
        /// </summary>
        private SketchXML _sketchXML;

        #region Properties

        public Project Project
        {
            get
            {
                return _project;
            }
        }

        public Position Position
        {
            get
            {
                return _position;
            }
        }

        public Instance Instance
        {
            get
            {
                return _instance;
            }
        }

        public SketchXML SketchXML
        {
            get
            {
                return _sketchXML;
            }
        }

        #endregion

        #region Events

        public event Action OnSetImage;
        #endregion

        #region Constructors
        public SketchLogic(Project project, Position position, Instance instance) 
        {
            this._project = project;
            this._position = position;
            this._instance = instance;
        }
        #endregion

        #region Methods
        public void LoadSketchFromFile(string path)
        {
            var sketchXML = SketchXML.LoadFromXML(path);
            // A null result leaves the current sketch in place and raises no event.
            if (sketchXML != null)
            {
                if (this._sketchXML != null)
                {
                    // The old sketch is disposed before the new one is assigned, so nothing keeps
                    // using a disposed object.
                    this._sketchXML.Dispose();
                    this._sketchXML = null;
                }

                this._sketchXML = sketchXML;

                if (this.OnSetImage != null)
                {
                    this.OnSetImage();
                }
            }
        }

        public void SaveToFile(string path)
        {
            this.SketchXML.SaveToXML(path);
        }

        /// <summary>
        /// Does nothing while no sketch is loaded; otherwise the drawn objects end up in the same
        /// order as dataList.
        /// </summary>
        public void RenewSketchXML(List<DrawObjectData> dataList) 
        {
            if (this._sketchXML != null)
            {
                this.SketchXML.DrawnObjects.Clear();

                for (int i = 0; i < dataList.Count; i++)
                {
                    this.SketchXML.AddDrawObject(dataList[i]);
                }
            }
        }

        #endregion

        #endregion
    }
}

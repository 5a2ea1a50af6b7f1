/*
 * Converts a BezierCurve to a JSON description and back. Export walks the curve's points and
 * records the name, the resolution, and each point's name, handle style, local position and both
 * handles as strings, then stores the JSON under the persistent data folder. At Start, every text
 * asset in the Resources BezierShapes folder is indexed by name. Load picks one of these, copies
 * its text into bezierJsonData, and Build replaces the curve's points with new child objects.
 * Export and Load both set the name field, so later parameterless calls reuse the last shape.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Common.Extensions;
using MiniJSON;
using UnityEngine;
namespace Garrovio {
    public class BezierExporter : MonoBehaviour {
        #region PATH ENUMS
        public  const   string      BEZIER_SHAPES           = "BezierShapes";
        #endregion
        #region JSON KEYS
        public  const   string      NAME                    = "Name";
        public  const   string      RESOLUTION              = "Resolution";
        public  const   string      POINTS                  = "Points";
        public  const   string      HANDLE_TYPE             = "HandleType";
        public  const   string      POSITION                = "Position";
        public  const   string      HANDLE_1                = "Handle1";
        public  const   string      HANDLE_2                = "Handle2";
        #endregion
        #region FIELDS
        /// <summary>
        /// The parameterless Export and Load use this field as the shape name, not the GameObject's
        /// name.
        /// </summary>
        [SerializeField] private    string                  name;
        [SerializeField] private    BezierCurve             curve                   = null;
        [SerializeField] private    bool                    swapYZ                  = false;
        /// <summary>
        /// The JSON most recently exported or loaded; Build reads only this string.
        /// </summary>
        [SerializeField] private    string                  bezierJsonData;
        /// <summary>
        /// Multiplies the handle vectors in Build only; point positions are not scaled.
        /// </summary>
        [SerializeField][Range(0.5f,1f)]    private float    scale                   = 1f;
        [SerializeField] private    List<String>            shapes                  = null;
        /// <summary>
        /// Filled by LoadShapeNames. A later asset with the same name replaces the earlier entry,
        /// while the shapes list keeps both names.
        /// </summary>
        Dictionary<string, TextAsset>           shapeMap        = null;
        Dictionary<string,object>               bezierData      = null;
        #endregion
        #region MONO EVENTS
        private void Awake() {
            Assertion.AssertNotNull(curve);
            shapeMap = new Dictionary<string, TextAsset>();
            Debug.LogFormat("[CHECK] BezierExporter::Awake\n");
        }
        private void Start() {
            Debug.LogFormat("[CHECK] BezierExporter::Start\n");
            LoadShapeNames();
        }
        private void OnEnable() {
            Debug.LogFormat("[CHECK] BezierExporter::OnEnable\n");
        }
        private void OnDisable() {
            Debug.LogFormat("[CHECK] BezierExporter::OnDisable\n");
        }
        #endregion
        private void LoadShapeNames() {
            // The count is logged before the list is cleared, so it shows entries left over from
            // serialization.
            Debug.LogFormat("[CHECK] BezierExporter::LoadShapeNames Shapes:{0}\n",shapes.Count);
            shapes.Clear();
            try {
                TextAsset[] loadedShapes = Resources.LoadAll<TextAsset>(BEZIER_SHAPES);
                Debug.LogFormat("[CHECK] BezierExporter::LoadShapeNames LoadedShapes From:{0} Count:{1}\n",BEZIER_SHAPES,loadedShapes.Length);
                Assertion.Assert(loadedShapes.Length > 0, "ERROR! Failed to load BezierShapes!");
                foreach (TextAsset shape in loadedShapes) {
                    shapes.Add(shape.name);
                    shapeMap[shape.name] = shape;
                    var color = ColorNames.red;
                    var tag = ColorExtension.LogHeader(color,"[CHECK]");
                    Debug.LogFormat("{0} BezierExporter::LoadShapeNames Shape:{1}\n",tag,shape.name);
                }
            }
            catch (IndexOutOfRangeException) {
            }
            catch (DirectoryNotFoundException) {
            }
        }
        /// <summary>Path of the shapes folder, created if missing.</summary>
        private string GetPath() {
            string path = string.Format("{0}/{1}", Application.persistentDataPath, BEZIER_SHAPES);
            if(!Directory.Exists(path + "/")) {
               Directory.CreateDirectory(path);
            }
            return path;
        }
        public void Export() {
            Export(this.name);
        }
        public void Export(string name) {
            this.name = name;
            // A fresh dictionary on every call, so no keys from an earlier export or build remain.
            bezierData = new Dictionary<string,object>();
            bezierData.Add(NAME,        this.name);
            bezierData.Add(RESOLUTION,  curve.resolution);
            int pointCount = curve.pointCount;
            List<object> points = new List<object>();
            for(int i = 0; i < pointCount; i++) {
                BezierPoint point = curve[i];
                Dictionary<string,object> pointData = new Dictionary<string,object>();
                pointData.Add(NAME,point.gameObject.name);
                pointData.Add(HANDLE_TYPE,point.handleStyle);
                // Values are stored as simple strings, and Build converts them back with
                // VectorUtils.ToVector3.
                pointData.Add(POSITION,VectorUtils.ToSimpleString(point.localPosition));
                pointData.Add(HANDLE_1,VectorUtils.ToSimpleString(point.handle1));
                pointData.Add(HANDLE_2,VectorUtils.ToSimpleString(point.handle2));
                points.Add(pointData);
            }
            bezierData.Add(POINTS,points);
            bezierJsonData = Json.Serialize(bezierData);
            var tag = ColorExtension.LogHeader(ColorNames.green,"BezierExporter::Export");
            Debug.LogErrorFormat("{0} Bezier:{1}\n",tag,bezierJsonData);
            // Writes into GetPath's folder, not into Resources, so Load cannot find the result
            // until it becomes part of Resources/BezierShapes.
            LevelWriter.WriteGeneralLevelData(this.name,GetPath(),bezierJsonData);
        }
        public void Clear() {
            curve.ClearPoints();
        }
        /// <summary>
        /// Needs bezierJsonData to be set; an empty string is only logged and leaves the curve
        /// untouched. Otherwise the existing points are cleared before parsing begins.
        /// </summary>
        public void Build() {
            if(string.IsNullOrEmpty(bezierJsonData)) {
                var tag = ColorExtension.LogHeader(ColorNames.red,"[ERROR]");
                Debug.LogFormat("{0} [CHECK] BezierExporter::Build JsonData:{1} is Empty!\n",tag,bezierJsonData);
                return;
            }

            if(bezierData == null) {
                bezierData = new Dictionary<string,object>();
            }
            Clear();
            bezierData.Clear();
            bezierData = (Dictionary<string,object>)Json.Deserialize(bezierJsonData);
            var resolution = int.Parse(bezierData[RESOLUTION].ToString());
            curve.resolution = resolution;
            var points = (List<object>)bezierData[POINTS];
            Vector3 pos1 = Vector3.zero;
            Vector3 pos2 = Vector3.zero;
            foreach(var point in points) {
                Dictionary<string,object> pointData = (Dictionary<string,object>)point;
                string name = pointData[NAME].ToString();

                // Turns the stored style name back into the enum value that Export wrote.
                var handleStyle = pointData[HANDLE_TYPE].ToString().ToEnum<BezierPoint.HandleStyle>();
                var position = VectorUtils.ToVector3(pointData[POSITION].ToString());
                var handle1 = VectorUtils.ToVector3(pointData[HANDLE_1].ToString()) * scale;
                var handle2 = VectorUtils.ToVector3(pointData[HANDLE_2].ToString()) * scale;
                GameObject go = new GameObject(name);
                go.transform.parent = curve.transform;
                // Starts at the curve's origin; the saved local position is then applied through
                // the BezierPoint.
                go.transform.localPosition = Vector3.zero;
                BezierPoint bezierPoint = go.AddComponent<BezierPoint>();
                bezierPoint.curve = curve;
                bezierPoint.handleStyle = handleStyle;
                bezierPoint.localPosition = position;
                // swapYZ exchanges the y and z of the handles only, after scaling. Example: handle
                // (1,2,3) with scale 0.5 becomes (0.5,1,1.5), then (0.5,1.5,1) when swapped.
                if(!swapYZ) {
                    bezierPoint.handle1 = handle1;
                    bezierPoint.handle2 = handle2;
                }
                else {
                    pos1 = handle1;
                    pos1.y = handle1.z;
                    pos1.z = handle1.y;
                    pos2 = handle2;
                    pos2.y = handle2.z;
                    pos2.z = handle2.y;
                    bezierPoint.handle1 = pos1;
                    bezierPoint.handle2 = pos2;
                }
            }
        }
        public void Load() {
            Load(this.name);
        }
        /// <summary>
        /// The shape must be one of the Resources assets indexed at Start, so calling Load before
        /// Start runs fails this assertion.
        /// </summary>
        public void Load(string shape) {
            Debug.LogFormat("[CHECK] BezierExporter::Load Shape:{0} IsCached:{1}\n",shape,shapeMap.ContainsKey(shape));
            Assertion.Assert(shapeMap.ContainsKey(shape));
            this.name = shape;
            bezierJsonData = shapeMap[this.name].text;
            Build();
        }
    }
}

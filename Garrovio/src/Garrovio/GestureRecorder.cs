/*
 * Records touch or mouse strokes as point lists, matches them against stored shapes with the
 * PDollar point-cloud recognizer, and saves new shapes as XML. Update works only while gestureFlag
 * is ON. A press clears the previous stroke, each move of at least 10 pixels adds a point with Y
 * negated, and release recognizes the stroke if it has more than 10 points before clearing it
 * (with drawMarkers on, the stroke and its markers stay until the next press, to be saved).
 * Shapes load from XML text assets under Resources into recordedGestures, which recording also
 * updates and a GestureShapes query exposes as names. Game signals turn recording on and off,
 * choose the shape to check and show the explosion.
 */
using UnityEngine;
using Garrovio;
using Garneto;
using System;
using PDollarGestureRecognizer;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Common.Extensions;
using Common.Query;
using Common.Signal;
using Common.Utils;

namespace Garrovio {
  public class GestureRecorder : MonoBehaviour {

    public const string GESTURE_LOCATION = "Gestures/";
    public const string GESTURE_EXTENSION = "*.xml";
    /// <summary>
    /// Used twice: as the minimum pixel distance between recorded points, and as the count a stroke
    /// must exceed before it is recognized.
    /// </summary>
    public const int POINTS_THRESHOLD = 10;

    [SerializeField] private GameObject markerTemplate;
    [SerializeField] private GameObject markerContainer;
    [SerializeField] private Camera gestureCamera;
    [SerializeField] private Transform gestureTrail;
    [SerializeField] private Transform gestureExplosion;
    [SerializeField] private bool drawMarkers;
    [SerializeField] private bool loadBakedGestures;
    [SerializeField] private GestureFlag gestureFlag;

    /// <summary>
    /// Points of the current stroke in screen pixels, with Y negated.
    /// </summary>
    [SerializeField] private List<Point> points;
    [HideInInspector] public List<Gesture> recordedGestures = new List<Gesture>();

    [SerializeField] private List<GameObject> markers;
    private RuntimePlatform platform;
    /// <summary>
    /// A zero position means "not set". Update copies the first pointer position into oldPosition
    /// while oldPosition is still zero.
    /// </summary>
    private Vector3 virtualKeyPosition = Vector2.zero;
    private Vector3 oldPosition = Vector2.zero;
    /// <summary>
    /// ClearMarkers resets this to -1 and each press then increments it, so every point taken in
    /// Update gets stroke 0.
    /// </summary>
    private int strokeId = -1;
    private int vertexCount;
    /// <summary>
    /// When this names a loaded gesture, recognition compares only against that gesture. Otherwise
    /// it classifies against all loaded gestures.
    /// </summary>
    private string gestureToCheck = string.Empty;
    [SerializeField] private string newGestureName = string.Empty;

    private void Awake()
    {
      Assertion.AssertNotNull(markerTemplate);
      Assertion.AssertNotNull(markerContainer);
      Assertion.AssertNotNull(gestureTrail);
      Assertion.AssertNotNull(gestureExplosion);
      platform = Application.platform;
      markers = new List<GameObject>();
    }

    /// <summary>
    /// With baked loading, gestures load at once and the serialized camera is used. Otherwise
    /// loading waits for the System scene, and Camera.main becomes the gesture camera.
    /// </summary>
    private void Start()
    {
      if(loadBakedGestures)
      {
        LoadBakedGestures();
      }
      else
      {
        StartCoroutine(WaitScene(EScene.System, () => {
          gestureCamera = Camera.main;
          Assertion.AssertNotNull(gestureCamera);
          LoadBakedGestures();
        }));
      }
    }

    private void OnEnable()
    {
      // Answers GestureShapes queries with the names of the gestures currently held.
      QuerySystem.RegisterResolver("GestureShapes", (IQueryRequest request, IMutableQueryResult result) => {
        List<string> gestures = new List<string>();
        recordedGestures.ForEach((Gesture g) => {
          gestures.Add(g.Name);
        });
        result.Set(gestures);
      });
      GameSignals.OnUpdateGestureRecognition.AddListener(OnUpdateGestureFlag);
      GameSignals.OnSetGestureToCheck.AddListener(OnSetGestureToCheck);
      GameSignals.OnShowExplossion.AddListener(OnShowExplossion);
    }

    private void OnDisable()
    {
      QuerySystem.RemoveResolver("GestureShapes");
      GameSignals.OnUpdateGestureRecognition.RemoveListener(OnUpdateGestureFlag);
      GameSignals.OnSetGestureToCheck.RemoveListener(OnSetGestureToCheck);
      GameSignals.OnShowExplossion.RemoveListener(OnShowExplossion);
    }

    private void Update()
    {
      if(gestureFlag != GestureFlag.ON) return;
      if(Vector3.Distance(oldPosition, virtualKeyPosition) >= POINTS_THRESHOLD)
      {
        oldPosition = virtualKeyPosition;
      }
      // Mobile reads the first touch and other platforms read the left mouse button. The press,
      // move and release checks below still use mouse-button input.
      if(platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer)
      {
        if(Input.touchCount > 0)
        {
          virtualKeyPosition = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
          if(oldPosition.Equals(Vector3.zero))
          {
            oldPosition = virtualKeyPosition;
          }
        }
      }
      else
      {
        if (Input.GetMouseButton(0))
        {
          virtualKeyPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
          if(oldPosition.Equals(Vector3.zero))
          {
            oldPosition = virtualKeyPosition;
          }
        }
      }
      // A new press discards the markers and points of the previous stroke.
      if (Input.GetMouseButtonDown(0))
      {
        ClearMarkers();
        vertexCount = 0;
        strokeId++;
      }
      // Example: with oldPosition (100,100) and the pointer at (106,108), the distance is 10 px,
      // so a point is added and oldPosition moves to it.
      float _distance = Vector3.Distance(oldPosition, virtualKeyPosition);
      bool _moved = _distance >= POINTS_THRESHOLD;
      if (Input.GetMouseButton(0) && !oldPosition.Equals(virtualKeyPosition))
      {
        if (_moved == true)
        {
          // Y is negated when stored, and Draw negates it back.
          points.Add(new Point(virtualKeyPosition.x, -virtualKeyPosition.y, strokeId));
          Vector3 _worldPoint = gestureCamera.ScreenToWorldPoint(new Vector3(virtualKeyPosition.x, virtualKeyPosition.y, 10f));
          if (drawMarkers == true)
          {
            GameObject _go = Instantiate(markerTemplate);
            _go.transform.localScale = Vector3.one * 0.25f;
            _go.transform.position = _worldPoint;
            _go.name = "Marker " + markers.Count;
            _go.SetActive(true);
            markers.Add(_go);
          }
          oldPosition = virtualKeyPosition;
          // The trail follows the pointer at depth 1 from the camera, while markers are placed at
          // depth 10.
          gestureTrail.position = gestureCamera.ScreenToWorldPoint(new Vector3(virtualKeyPosition.x, virtualKeyPosition.y, 1f));
        }
      }
      // A release with more than 10 points triggers recognition. Unless markers are drawn, every
      // release then ends in Clear, which drops the stroke and newGestureName.
      if (Input.GetMouseButtonUp(0))
      {
        if (points.Count > POINTS_THRESHOLD)
        {
          RecognizeGesture();
          if (drawMarkers == false)
          {
            Clear();
          }
        }
      }
      if(Input.GetMouseButtonUp(0) && drawMarkers == false)
      {
        Clear();
      }
    }

    private IEnumerator WaitScene(EScene scene, System.Action action)
    {
      yield return null;
      while(S88Scene.IsLoaded(scene) == false)
      {
        yield return null;
      }
      action.Invoke();
    }

    /// <summary>
    /// The flag arrives as an int and is cast to GestureFlag. Any value other than ON stops Update
    /// from recording.
    /// </summary>
    private void OnUpdateGestureFlag(ISignalParameters parameters)
    {
      gestureFlag = (GestureFlag)(int)parameters.GetParameter("GestureFlag");
    }

    private void OnSetGestureToCheck(ISignalParameters parameters)
    {
      gestureToCheck = (string)parameters.GetParameter("GestureShape");
    }

    private void OnShowExplossion(ISignalParameters parameters)
    {
      gestureExplosion.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets all per-stroke state, not only markers: it destroys the marker objects, empties
    /// points and returns strokeId and both positions to their unset values.
    /// </summary>
    private void ClearMarkers()
    {
      foreach(GameObject _marker in markers)
      {
        Destroy(_marker);
      }
      markers.Clear();
      strokeId = -1;
      points.Clear();
      virtualKeyPosition = Vector3.zero;
      oldPosition = Vector3.zero;
    }

    /// <summary>
    /// Each asset is parsed as one gesture. One of the caught exceptions ends the loop quietly and
    /// keeps the gestures added before it. The persistent Gestures folder is then created so that
    /// RecordGesture can write into it.
    /// </summary>
    private void LoadBakedGestures()
    {
      TextAsset[] _gestures = Resources.LoadAll<TextAsset>(GESTURE_LOCATION);
      try
      {
        foreach(TextAsset _gesture in _gestures)
        {
          recordedGestures.Add(GestureIO.ReadGestureFromXML(_gesture.text));
        }
      }
      catch(IndexOutOfRangeException)
      {
      }
      catch(DirectoryNotFoundException)
      {
      }
      CreateFolder();
    }

    private void CreateFolder()
    {
      string _dataPath = string.Format("{0}/{1}/", Application.persistentDataPath, "Gestures");
      if(!Directory.Exists(_dataPath))
      {
        Directory.CreateDirectory(_dataPath);
      }
    }

    /// <summary>
    /// Fills points through the drawer's callback and saves them under drawer.GestureName. Only
    /// points delivered by the time Track returns are saved, and points are emptied again
    /// afterwards.
    /// </summary>
    public void Record(GestureDrawer drawer)
    {
      points.Clear();
      newGestureName = drawer.GestureName;
      drawer.Track((Vector3 point) => {
        points.Add(new Point(point.x, -point.y, strokeId));
      });
      RecordGesture();
      points.Clear();
    }

    /// <summary>
    /// Writes the current points to persistentDataPath/Gestures/name.xml. It then replaces any held
    /// gesture with the same name, so names stay unique in recordedGestures.
    /// </summary>
    public void RecordGesture()
    {
      string _file = string.Format("{0}/Gestures/{1}.xml", Application.persistentDataPath, newGestureName);
      DebugExt.DebugInfo("GestureRecorder::RecordGesture FileName:{0}\n", _file);
      CreateFolder();
      GestureIO.WriteGesture(points.ToArray(), newGestureName, _file);
      recordedGestures.RemoveAll((Gesture g) => { return g.Name.Equals(newGestureName); });
      recordedGestures.Add(new Gesture(points.ToArray(), newGestureName));
    }

    /// <summary>
    /// Rebuilds points from the markers' positions projected through the gesture camera, then saves
    /// them like a fresh recording. With no markers it does nothing.
    /// </summary>
    public void ReRecordGesture()
    {
      if(markers.Count <= 0) return;
      for(int i=0; i<markers.Count; i++)
      {
        Assertion.AssertNotNull(markers[i], string.Format("GestureRecorder::ReRecordGesture NULL index:{0}\n", markers[i]));
      }
      points.Clear();
      foreach(GameObject marker in markers)
      {
        Vector2 _screenPoint = gestureCamera.WorldToScreenPoint(marker.transform.localPosition);
        points.Add(new Point(_screenPoint.x, -_screenPoint.y, strokeId));
      }
      RecordGesture();
    }

    /// <summary>
    /// Uses only gestures whose Load is true. If gestureToCheck matches one of them, a one-to-one
    /// Compare is run; otherwise Classify picks the best match from the pool.
    /// </summary>
    public void RecognizeGesture()
    {
      if(points.Count > POINTS_THRESHOLD)
      {
        string _className = string.Empty;
        float _score = 0f;
        Gesture _candidate = null;
        Gesture _target = null;
        Result _result = new Result();
        _result.GestureClass = "Invalid";
        _result.Score = 0f;
        List<Gesture> _gestureResult = recordedGestures.FindAll((Gesture g) => g.Load == true);
        Assertion.Assert(_gestureResult != null && _gestureResult.Count > 0, "GestyreRecorder::RecognizeGesture No loaded gestures in pool!\n");
        try
        {
          _candidate = new Gesture(points.ToArray(), string.Empty);
          _target = _gestureResult.Find((Gesture g) => { return g.Name.Equals(gestureToCheck); });
          if(_target != null)
          {
            _result = PointCloudRecognizer.Compare(_candidate, _target);
          }
          else
          {
            _result = PointCloudRecognizer.Classify(_candidate, _gestureResult.ToArray());
          }
          _className = _result.GestureClass;
          _score = _result.Score;
          DebugExt.DebugInfo("GestureRecorder::RecognizeGesture GestureName:{0} GesturePoints:{1}\n", _className, _score);
        }
        catch(IndexOutOfRangeException e)
        {
          DebugExt.DebugError("GestureRecorder::RecognizeGesture Points:{0} Exc:{1}\n", points.Count, e.Message);
          _result = PointCloudRecognizer.Classify(_candidate, _gestureResult.ToArray());
        }
        catch(NullReferenceException e)
        {
          DebugExt.DebugError("GestureRecorder::RecognizeGesture Points:{0} Exc:{1}\n", points.Count, e.Message);
          DebugExt.DebugError("GestureRecorder::RecognizeGesture GestureResult:{0}\n", _gestureResult);
          DebugExt.DebugError("GestureRecorder::RecognizeGesture GestureResultCount:{0}\n", _gestureResult.Count);
          DebugExt.DebugError("GestureRecorder::RecognizeGesture Candidate:{0}\n", _candidate);
          DebugExt.DebugError("GestureRecorder::RecognizeGesture Gesture Class:{0} Score:{1}\n", _result.GestureClass, _result.Score);
          DebugExt.DebugError("GestureRecorder::RecognizeGesture Gesture Name:{0}\n", gestureToCheck);
          _result = PointCloudRecognizer.Classify(_candidate, _gestureResult.ToArray());
        }
        finally
        {
          // The signal is sent even after an exception, with the result the catch recomputed.
          Signal _signal = GameSignals.OnGestureRecognized;
          _signal.ClearParameters();
          _signal.AddParameter("GestureShape", _result.GestureClass);
          _signal.AddParameter("GestureAccuracy", _result.Score);
          _signal.Dispatch();
        }
      }
    }

    public void Clear()
    {
      newGestureName = string.Empty;
      ClearMarkers();
    }

    /// <summary>
    /// Shows a stored gesture as markers in three steps run through CoroutineHelper. First the
    /// container is reset to the origin at unit scale, then a 0.1-scale marker is added per point
    /// with Y negated back, and finally the container is set to the origin at scale 5.
    /// </summary>
    public void Draw(Gesture gesture)
    {
      int _index = 0;
      int _pointsCount = gesture.Points.Length;
      Vector3 _centerPosition = new Vector3(0, 0, 0);
      Vector3 _centerScale = new Vector3(5f, 5f, 5f);
      Factory.Get<CoroutineHelper>().StartProcess(() => {
        markerContainer.transform.localPosition = Vector3.zero;
        markerContainer.transform.localScale = Vector3.one;
      }, this.gameObject);
      Factory.Get<CoroutineHelper>().StartProcess(() => {
        Func<float, bool> _nan = (f) => {return float.IsNaN(f) || float.IsInfinity(f);};
        for(_index = 0; _index < _pointsCount; _index++)
        {
          Point _point = gesture.Points[_index];
          // A NaN or infinite point repeats the last marker reference, keeping one list entry per
          // point once a valid point exists. Before any valid point, it adds nothing.
          if(_nan(_point.X) || _nan(_point.Y))
          {
            int _count = markers.Count;
            if(_count > 0)
            {
              markers.Add(markers[_count - 1]);
            }
          }
          else
          {
            Vector3 _worldPoint = new Vector3(_point.X, -_point.Y, 0f);
            GameObject _go = Instantiate(markerTemplate);
            _go.transform.localScale = Vector3.one * 0.1f;
            _go.transform.localPosition = _worldPoint;
            _go.transform.SetParent(markerContainer.transform);
            _go.name = "Marker " + markers.Count;
            _go.SetActive(true);
            markers.Add(_go);
          }
        }
      }, this.gameObject);
      Factory.Get<CoroutineHelper>().StartProcess(() => {
        markerContainer.transform.localPosition = _centerPosition;
        markerContainer.transform.localScale = _centerScale;
      }, this.gameObject);
    }

    public List<Gesture> RecordedGestures { get { return recordedGestures; } }
	}
}

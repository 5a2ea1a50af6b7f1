/*
 * Root of the character action scene. In Awake it switches its canvas to screen-space-camera mode,
 * using the camera returned by the SystemCamera query, and tags itself as EScene.CharacterAction
 * before base.Awake runs. The other lifecycle methods only forward to S88Scene.
 */
using UnityEngine;
using Common.Utils;
using Common.Query;
using UniRx;
using UnityEngine.UI;

namespace Garneto
{
	public class CharacterActionRoot : S88Scene
	{
		protected override void Awake()
		{
            Assertion.AssertNotNull(canvas);
			Assertion.AssertNotNull(canvas);
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = QuerySystem.Query<Camera>("SystemCamera");
			
			sceneType = EScene.CharacterAction;			
			base.Awake();
		}
		
		protected override void Start()
		{
			base.Start();
		}
		
		protected override void OnEnable()
		{
			base.OnEnable();
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}

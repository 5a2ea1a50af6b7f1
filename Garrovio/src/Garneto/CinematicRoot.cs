/*
 * Root of the cutscene scene. It registers as the Cinematic scene and wires two buttons, each of
 * which plays a click first. Back then signals a cinematic exit. Next signals the next step, which
 * CinematicBase turns into the animator's Next trigger.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Signal;
using Common.Utils;
using Garrovio;

namespace Garneto
{
	public class CinematicRoot : S88Scene 
	{
		#region Unity Functions
		protected override void Awake()
		{
			// The canvas is asserted before the scene type is set and the base Awake runs.
			Assertion.AssertNotNull(canvas);
			sceneType = EScene.Cinematic;
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();

			AddButtonHandler(EButtonType.Back, delegate(ISignalParameters parameters) {
				Factory.Get<Garrovio.AudioPlayer>().PlaySFX(SFX.CutsceneClick, 1f);
				S88Signals.ON_EXIT_CINEMATIC.Dispatch();
			});

			AddButtonHandler(EButtonType.Next, delegate(ISignalParameters parameters) {
				Factory.Get<Garrovio.AudioPlayer>().PlaySFX(SFX.CutsceneClick, 1f);
				Garrovio.GameSignals.OnCinematicNext.Dispatch();
			});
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
		#endregion
	}
}

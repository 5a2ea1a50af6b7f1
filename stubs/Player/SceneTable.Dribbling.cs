// The Player's scene table, part: dribbling (its controls scene; the five lanes, BoyPana's arrows and the HUD
// panel's Left, Right and Shoot buttons in the level's scenes).
using System.Collections.Generic;
using System.Linq;
using Garrovio;
using Garrovio.Controls;
using Garrovio.Environment;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static partial void RegisterDribbling()
        {
            Host.Scenes["DribblingControls"] = () => Controls<DribblingControls, DribblingLogic>("DribblingControls");
        }

        /// <summary>The five lanes (left to right) with their star and red circle, BoyPana's arrows onto them, and the HUD's buttons.</summary>
        static partial void DribblingEnvironment(EnvironmentManager environment, Transform root)
        {
            PositionSet lanes = Add<PositionSet>("Lanes", root);
            PositionIndicator[] indicators = Enumerable.Range(1, 5).Select(i =>
            {
                PositionIndicator indicator = Add<PositionIndicator>("Lane" + i, lanes.transform);
                indicator.transform.localPosition = new Vector3(1.3f * (i - 3), 0f, 0f);
                GameObject circle = Obj("RedCircle", indicator.transform);
                Set(indicator, "targetIndicator", circle);
                Set(indicator, "fill", Picture("Fill", circle.transform, "redCircle"));
                Set(indicator, "xMarkImage", Picture("XMark", circle.transform, "xMark"));
                Set(indicator, "whiteMarker", Picture("WhiteMarker", circle.transform, "whiteMarker").transform);
                Set(indicator, "star", Picture("Star", indicator.transform, "star").gameObject);
                Set(indicator, "collectVFX", Add<ParticleSystem>("Collect", indicator.transform));
                return indicator;
            }).ToArray();
            Set(lanes, "positionIndicators", indicators);
            Set(environment, "dribblingPositions", lanes);

            BoyPana boyPana = environment.BoyPana;
            Set(boyPana, "animator", boyPana.GetComponent<Animator>());
            foreach (string vfx in new[] { "normalShotVFX", "strongShotVFX", "ultimateShotVFX" }) { Set(boyPana, vfx, Add<ParticleSystem>(vfx, boyPana.transform)); }
            GameObject arrowMesh = Obj("ArrowMesh", boyPana.transform);
            arrowMesh.SetActive(false);
            Set(boyPana, "arrowMesh", arrowMesh);
            Arrow[] falling = boyPana.GetComponentsInChildren<Arrow>(true).Where(a => a.name.StartsWith("FallingArrow")).ToArray();
            for (int i = 0; i < falling.Length; i++)
            {
                Set(falling[i], "isFall", true);
                Set(falling[i], "target", indicators[i].transform);
                Set(falling[i], "onHitParticle", Add<ParticleSystem>("Hit", falling[i].transform));
            }
            Arrow initial = boyPana.GetComponentsInChildren<Arrow>(true).First(a => !falling.Contains(a));
            Set(initial, "target", indicators[2].transform);
            Set(initial, "onHitParticle", Add<ParticleSystem>("Hit", initial.transform));

            // the HUD's dribbling panel (the kernel's scene, loaded before this one): Left and Right, dimmed at the
            // edge lanes, and Shoot at a shoot node
            UIPanelDribbling panel = Common.Utils.Factory.Get<UIManager>().GetComponentInChildren<UIPanelDribbling>(true);
            Set(panel, "markers", new List<Image> { PanelButton("Left", panel.transform, ButtonType.LEFT), PanelButton("Right", panel.transform, ButtonType.RIGHT) });
            Set(panel, "ButtonShooting", PanelButton("Shoot", panel.transform, ButtonType.SHOOT).gameObject);
        }

        /// <summary>A HUD button: a press sends OnButtonClicked with its type.</summary>
        private static Image PanelButton(string name, Transform parent, ButtonType type)
        {
            Image image = Picture(name, parent, name.ToLowerInvariant());
            Garrovio.Button press = image.gameObject.AddComponent<Garrovio.Button>();
            Set(press, "type", type);
            image.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(press.OnButtonClicked);
            return image;
        }
    }
}

/*
 * Three Bezier subclasses that differ only in type, so each curve role is registered with Factory
 * under its own type while enabled and cleaned from it when disabled. All curve sampling is
 * inherited from Bezier.
 */
using UnityEngine;

namespace Garrovio
{


    [RequireComponent(typeof(BezierCurve))]
    public class BezierCamera : Bezier
    {
        void OnEnable()
        {
            Common.Utils.Factory.Register<BezierCamera>(this);
        }

        void OnDisable()
        {
            // Clean receives only the type, not this instance.
            Common.Utils.Factory.Clean<BezierCamera>();
        }
    }

    [RequireComponent(typeof(BezierCurve))]
    public class BezierCharacter : Bezier
    {
        void OnEnable()
        {
            Common.Utils.Factory.Register<BezierCharacter>(this);
        }

        void OnDisable()
        {
            Common.Utils.Factory.Clean<BezierCharacter>();
        }
    }

    [RequireComponent(typeof(BezierCurve))]
    public class BezierEnemy : Bezier
    {
        void OnEnable()
        {
            Common.Utils.Factory.Register<BezierEnemy>(this);
        }

        void OnDisable()
        {
            Common.Utils.Factory.Clean<BezierEnemy>();
        }
    }

}

/*
 * Shows this object only while the scroll snap's current section belongs to one of its cull
 * groups. Each section index s becomes the flag 1 << s, and Cull tests that flag against the OR of
 * the serialized groups.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI.Extensions;
using Garrovio;
using Garneto;

namespace Garrovio {
  public class LevelMapCulling : MonoBehaviour {

    [SerializeField] private CullGroup[] cullGroup;
    [SerializeField] private HorizontalScrollSnap snap;

    /// <summary>
    /// ORs every serialized group into one byte value; for example, groups 1 and 4 give 5.
    /// </summary>
    public int CullGroup {
      get {
        int _length = cullGroup.Length;
        Garrovio.CullGroup _tmp = (Garrovio.CullGroup)0;
        for(int i=0; i<_length; i++)
        {
          _tmp = (Garrovio.CullGroup)(((byte)_tmp) | ((byte)cullGroup[i]));
        }
        return (byte)_tmp;
      }
    }

    private void Awake()
    {
      Assertion.Assert(cullGroup.Length > 0);
      Assertion.AssertNotNull(snap);
      // The subscription lasts until the GameObject is destroyed, not until it is disabled. An
      // inactive object therefore keeps listening and can switch itself back on.
      snap.SectionPosition.TakeUntilDestroy(this.gameObject).Subscribe((int s) => {
        Cull((Garrovio.CullGroup)(1 << s));
      });
    }

    public void Cull(Garrovio.CullGroup cull)
    {
      CullGroup _currentGroup = (Garrovio.CullGroup)(byte)this.CullGroup;
      if(_currentGroup.Has(cull) || _currentGroup == cull)
      {
        this.gameObject.SetActive(true);
      }
      else{
        this.gameObject.SetActive(false);
      }
    }
  }
}

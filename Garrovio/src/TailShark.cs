/*
 * Shows or hides this object's Image according to who is speaking in the cut scene. On each
 * ON_UPDATE_CUT_SCENE signal, the CharacterName parameter is compared with the name of the first
 * child under myCharacter: a match enables the image, and any other name disables it. When
 * myCharacter has no children, the image keeps its current state.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Query;
using Common.Signal;
using Garneto;

public class TailShark : MonoBehaviour 
{
    [SerializeField]
    private GameObject myCharacter;

    private Image myImage;
    
    void Awake()
    {
        S88Signals.ON_UPDATE_CUT_SCENE.AddListener(UpdateTailShark);
        myImage = GetComponent<Image>();
    }

    void OnDestroy()
    {
         S88Signals.ON_UPDATE_CUT_SCENE.RemoveListener(UpdateTailShark);   
    }

    void UpdateTailShark(ISignalParameters param)
    {
        string characterName = (string) param.GetParameter("CharacterName");

        if (myCharacter.transform.GetChildCount() > 0)
        {
            if (characterName == myCharacter.transform.GetChild(0).name)
            {
                if(!myImage.enabled)
                    myImage.enabled = true;
            }
            else
            {
                if(myImage.enabled)
                    myImage.enabled = false;
            }

        }

    }
	
}

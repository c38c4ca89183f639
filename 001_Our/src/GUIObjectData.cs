/*
 * Holds the GUI data, set in the inspector, for an object the player can spawn from the game GUI,
 * and checks that its two required icons are assigned.
 */
using UnityEngine;
using Our.TableEditor;
using Our;

[System.Serializable]
public class GUIObjectData : ScriptableObject
{
    private const string TAG = "GUIObjectData: ";

	[SerializeField]
	[Tooltip("LLGUI relevant data for objects/prefabs which can be spawned by player using game GUI.")]
	private string __Headline = "GUI relevant data for selected prefabs.";

    public Sprite HUDIcon;

    public Texture SelectionScreenIcon;

    public Sprite _SpecialAbilityTargetIcon;

    public int CommandPointsCost;

	// Sets the cooldown for delaying the next use of the spawnable egos/spies.
	public float CooldownSeconds;

    /// <summary>
    /// Stops at the first missing icon, logging one error and returning false;
    /// _SpecialAbilityTargetIcon is not checked here.
    /// </summary>
    public bool CheckDataIntegrity()
    {   

        if( (HUDIcon == null) )
        {
            Debug.LogError( TAG + "HUDIcon is not set! " );
            return false;
        }   

        if( (SelectionScreenIcon == null) ) 
        {
            Debug.LogError( TAG + "SelectionScreenIcon is not set! " );
            return false;
        }   

        return true;
    }   
}

namespace Our.UI {
using UnityEngine;

/// <summary>
/// Switches a tech tree graphic between a locked look (grayscale material, half-transparent white
/// tint) and an unlocked look (default material, opaque white) by comparing the player's level with
/// the item's level. The three look methods also appear in the component's context menu for use
/// from the inspector.
/// </summary>
public class TechTreeGraphicStateSwitch : GuiGrayscaleMaterialSwitch {
    private const string TAG = "TechTreeGraphicStateSwitch: ";

    [SerializeField] private Color _ColorWhenLocked = new Color(1.0f, 1.0f, 1.0f, 0.5f);
    [SerializeField] private Color _ColorWhenUnlocked = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Example: player level 4 with item level 5 is locked; level 5 or above is unlocked.
    /// </summary>
    public void UpdateGraphic(int level)
    {
        int currentPlayerLevel = GameData.Get().PlayerDataHandler.Level;
        
        if (currentPlayerLevel < level)
        {
            OnLevelLocked();
        }
        
        else if (currentPlayerLevel == level)
        {
            OnLevelEqual();
        }
        
        else if (currentPlayerLevel > level)
        {
            OnLevelUnlocked();
        }
    }

    [ContextMenu("On level equal")]
    public void OnLevelEqual()
    {
        // Reaching the required level counts as unlocked.
        OnLevelUnlocked();
    }

    [ContextMenu("On level locked")]
    public void OnLevelLocked()
    {
        SetGrayscaleMaterial();
        SetColor(_ColorWhenLocked);
    }

    [ContextMenu("On level unlocked")]
    public void OnLevelUnlocked()
    {
        SetDefaultMaterial();
        SetColor(_ColorWhenUnlocked);
    }
}
}

/*
 * Info popup button whose popup data is an elite-status data block set in the inspector and handed
 * to the base class through InfoPopupData.
 */
namespace Our.UI {
public class InfoPopupButtonSimpleEliteStatus : InfoPopupButtonGeneralBase
{
    private const string TAG = "InfoPopupButtonSimpleEliteStatus: ";
    [UnityEngine.SerializeField] private InfoPopupGuiDataEliteStatus.EliteStatusData _InfoPopupData = new InfoPopupGuiDataEliteStatus.EliteStatusData();

    protected override InfoPopupGuiDataBase.DataBase InfoPopupData
    {
        get { return _InfoPopupData; }
    }
}
}

/// <summary>
/// Hides the boss UI through the active map data when BossUIAnimEnd is called.
/// </summary>
public class BossUI : UnityEngine.MonoBehaviour{

private void BossUIAnimEnd(){

	GameManager._Instance.GetActiveMapData().HideBossUI();
}

}

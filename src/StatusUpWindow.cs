/*
 * Lets the player spend status points on five stats before committing them. Start copies each stat
 * from user data into a StatusData holding the saved base and a pending addNumber, and wires each
 * plus and minus button's repeat callback. Presses record which stat is selected. PlusPoint and
 * MinusPoint move one point between statusUpPoint and that stat's addNumber, then refresh every
 * label and button. OK folds pending points into the base values and user data, Cancel discards
 * them, and both close the window and drop the back handler that Show registered.
 */
using UnityEngine;

// ウインドウクラス
public class StatusUpWindow : MonoBehaviour
{
    // 基本ウインドウ
    public CommonWindow commonWindow;

    // 生命力オブジェクト
    public GameObject lifeObj;

    // 攻撃力オブジェクト
    public GameObject attackObj;

    // 防御力オブジェクト
    public GameObject defenseObj;

    // 魔法力オブジェクト
    public GameObject magicalObj;

    // 素早さオブジェクト
    public GameObject agilityObj;

    // ポイントラベル
    public UILabel statusUpPointLabel;

    // ステータスポイント
    int statusUpPoint;

    // ステータスデータクラス
    public class StatusData
    {
        // ラベル
        public UILabel      label;
        // プラスボタン
        public CommonButton plusButton;
        // マイナスボタン
        public CommonButton minusButton;
        // 上げるステータス値
        public int          addNumber;
        // 元のステータス値
        public int          baseNumber;

        // コンストラクタ
        public StatusData(GameObject obj, int baseNum)
        {
            // Each stat object needs children named Label, PlusButton and MinusButton; if one is
            // missing, Find returns null and the GetComponent call throws.
            label       = obj.transform.Find( "Label"      ).GetComponent<UILabel>();
            plusButton  = obj.transform.Find( "PlusButton" ).GetComponent<CommonButton>();
            minusButton = obj.transform.Find( "MinusButton").GetComponent<CommonButton>();
            addNumber   = 0;
            baseNumber  = baseNum;
        }
    }

    // 生命力ステータスデータ
    public StatusData lifeStatusData;

    // 攻撃力ステータスデータ
    public StatusData attackStatusData;

    // 防御力ステータスデータ
    public StatusData defenseStatusData;

    // 魔法力ステータスデータ
    public StatusData magicalStatusData;

    // 素早さステータスデータ
    public StatusData agilityStatusData;

    // 選択しているステータスデータ
    public StatusData selectStatusData;

    // アプリデータ
    AppData appData;

    // =========================================================================
    // 開始
    void Start()
    {
        appData = AppData.GetInstance();

        lifeStatusData   = new StatusData( lifeObj,    appData.userData.life );
        attackStatusData = new StatusData( attackObj,  appData.userData.attack );
        defenseStatusData= new StatusData( defenseObj, appData.userData.defense );
        // The magical row reads, and on OK writes, userData.intelligence.
        magicalStatusData= new StatusData( magicalObj, appData.userData.intelligence );
        agilityStatusData= new StatusData( agilityObj, appData.userData.agility );
        // Working copy of the unspent points; user data changes only on OK.
        statusUpPoint = appData.userData.statusAddPoint;
        SetButton( lifeStatusData );
        SetButton( attackStatusData );
        SetButton( defenseStatusData );
        SetButton( magicalStatusData );
        SetButton( agilityStatusData );
        UpdateStatusData();
    }

    // =========================================================================
    // ボタン関連付け
    void SetButton(StatusData statusData)
    {
        // The repeat callbacks take no argument, so they act on selectStatusData, which the
        // OnPress and OnClick handlers set.
        statusData.plusButton.onRepeat  = PlusPoint;
        statusData.minusButton.onRepeat = MinusPoint;
    }

    // =========================================================================
    // 情報更新
    void UpdateStatusData(StatusData statusData)
    {
        // 下げれる場合はマイナスボタン有効
        if (statusData.addNumber > 0)
        {
            // The collider's enabled state stands in for the button's state, so Enable and Disable
            // are called only when it actually changes.
            if (!statusData.minusButton.GetComponent<Collider>().enabled)
            {
                statusData.minusButton.Enable();
            }
        }
        // 下げれない場合はマイナスボタン無効
        else
        {
            if (statusData.minusButton.GetComponent<Collider>().enabled)
            {
                statusData.minusButton.Disable();
            }
        }

        // 上げれる場合はプラスボタン有効
        if (statusUpPoint > 0 && (statusData.baseNumber + statusData.addNumber) < 9999)
        {
            // Plus stays usable only while points remain and the shown total is under 9999; base
            // 9998 with 1 pending reaches 9999 and disables it.
            if (!statusData.plusButton.GetComponent<Collider>().enabled)
            {
                statusData.plusButton.Enable();
            }
        }
        // 上げれない場合はプラスボタン無効
        else
        {
            if (statusData.plusButton.GetComponent<Collider>().enabled)
            {
                statusData.plusButton.Disable();
            }
        }

        // 上げてる場合はテキストの色を変える
        if (statusData.addNumber > 0)
            statusData.label.color = new Color32(0, 255, 128, 255);
        else
            statusData.label.color = Color.white;
        
        // テキスト更新
        statusData.label.text = (statusData.baseNumber + statusData.addNumber).ToString();
    }

    // =========================================================================
    // 情報更新
    void UpdateStatusData()
    {
        // All five rows are refreshed because spending a point can change every plus button, not
        // just the selected one.
        UpdateStatusData( lifeStatusData );
        UpdateStatusData( attackStatusData );
        UpdateStatusData( defenseStatusData );
        UpdateStatusData( magicalStatusData );
        UpdateStatusData( agilityStatusData );
        // Shows the remaining unspent points.
        statusUpPointLabel.text = string.Format( "PP:{0}", statusUpPoint);
    }

    // =========================================================================
    // ステータスセット
    void SetUserStatus(out int userStatus, StatusData statusData)
    {
        // Commits one row: with base 50 and 3 pending, userStatus and baseNumber become 53 and
        // addNumber returns to 0, so a later Cancel keeps them.
        userStatus = statusData.baseNumber + statusData.addNumber;
        statusData.baseNumber += statusData.addNumber;
        statusData.addNumber = 0;
    }

    // =========================================================================
    // ポイントプラス
    void PlusPoint()
    {
        if (selectStatusData == null)
            return;
        // Same limits as the plus button's enabled check, so repeats that fire after points run
        // out change nothing.
        if (statusUpPoint <= 0 || (selectStatusData.baseNumber + selectStatusData.addNumber) >= 9999)
            return;

        selectStatusData.addNumber++;
        statusUpPoint--;
        UpdateStatusData();
    }

    // =========================================================================
    // ポイントマイナス
    void MinusPoint()
    {
        if (selectStatusData == null)
            return;
        // Only pending points can be taken back; the saved base never goes down.
        if (selectStatusData.addNumber <= 0)
            return;

        selectStatusData.addNumber--;
        statusUpPoint++;
        UpdateStatusData();
    }

    // =========================================================================
    // ボタン押されたとき
    public void OnPressPlus(StatusData statusData)
    {
        // Records the stat for the repeat callbacks until OnClickRelease clears it.
        selectStatusData = statusData;
    }

    // =========================================================================
    // ボタン押されたとき
    public void OnPressMinus(StatusData statusData)
    {
        selectStatusData = statusData;
    }

    // =========================================================================
    // ボタン押されたとき
    public void OnClickPlus(StatusData statusData)
    {
        // A single click applies one point, then clears the selection so later repeats without a
        // press do nothing.
        selectStatusData = statusData;
        PlusPoint();
        selectStatusData = null;
    }

    // =========================================================================
    // ボタン押されたとき
    public void OnClickMinus(StatusData statusData)
    {
        selectStatusData = statusData;
        MinusPoint();
        selectStatusData = null;
    }

    // =========================================================================
    // リリースしたとき
    public void OnClickRelease()
    {
        selectStatusData = null;
    }

    // =========================================================================
    // キャンセルボタンクリック
    public void OnClickCancel()
    {
        // 変更をリセット
        statusUpPoint = appData.userData.statusAddPoint;
        // Only pending points are dropped; base values keep whatever earlier OK clicks committed.
        lifeStatusData.addNumber = 0;
        attackStatusData.addNumber = 0;
        defenseStatusData.addNumber = 0;
        magicalStatusData.addNumber = 0;
        agilityStatusData.addNumber = 0;
        UpdateStatusData();
        // Unregisters the back handler that Show added, as OK also does.
        AppMain.GetInstance().RemoveEscape( OnClickCancel );

        // ウインドウを閉じる
        commonWindow.Hide();
    }

    // =========================================================================
    // OKボタンクリック
    public void OnClickOk()
    {
        // 上げてたステータスを反映
        SetUserStatus( out appData.userData.life, lifeStatusData );
        SetUserStatus( out appData.userData.attack, attackStatusData );
        SetUserStatus( out appData.userData.defense, defenseStatusData );
        SetUserStatus( out appData.userData.intelligence, magicalStatusData );
        SetUserStatus( out appData.userData.agility, agilityStatusData );
        // Saves what was left unspent, so the next Cancel resets to this count.
        appData.userData.statusAddPoint = statusUpPoint;
        // Refreshes the labels with the new bases and no pending points.
        UpdateStatusData();
        AppMain.GetInstance().RemoveEscape( OnClickCancel );

        // ウインドウを閉じる
        commonWindow.Hide();
    }

    // =========================================================================
    // 開く
    public void Show( CommonWindow parentWindow )
    {
        // Registers Cancel as the back action while the window is open.
        AppMain.GetInstance().AddEscape( OnClickCancel );

        // ウインドウを開く
        commonWindow.Show( parentWindow );
    }
}

/*
 * Shows the logged-in account's details from an AccountInfo component on the shared manager object
 * and opens the change-password panel. Init fills the texts and must run before the button is
 * used, since mainManager is only assigned there. The click listener is added on enable and
 * removed on disable, so enabling the object again does not stack handlers.
 */
using HealthEntities;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public class AccountManager : MonoBehaviour {
    public GameObject manager;


    MainManager mainManager;
    AccountInfo accountInfo;
    public Text hospital_name;
    public Text account;

    public Text password;
    public Text balance;
    public Button changePass;
    void Start () {
        
    }

    public void Init()
    {
        mainManager = manager.GetComponent<MainManager>();
        accountInfo = manager.GetComponent<AccountInfo>();
        hospital_name.text = accountInfo.hospital_name;
        account.text = accountInfo.login_account;
        password.text = Tools.StrToStar(accountInfo.password);
        balance.text = accountInfo.balance+"次";
    }
    private void OnEnable()
    {
        changePass.onClick.AddListener(GoChangePass);
    }
    private void OnDisable()
    {
        changePass.onClick.RemoveListener(GoChangePass);
    }

    public void GoChangePass() {
      mainManager.ShowPanel(PanelType.ChangePassword).GetComponent<ChangePassword>().Init();
    }
}

/*
 * Routes two buttons to other panels through MainManager.ShowPanel and initializes each panel's
 * component after it is shown. Init returns this so it can be chained, and it must run before
 * either button fires because it assigns mainManager. Listeners are added on enable and removed on
 * disable.
 */
using HealthEntities;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public class AdminManager : MonoBehaviour {
    public GameObject manager;
    public Button account;
    public Button number;
    MainManager mainManager;

    void Start () {
        

    }

    public AdminManager Init()
    {
        mainManager = manager.GetComponent<MainManager>();
        return this;
    }

    private void OnEnable()
    {
        account.onClick.AddListener(GoAccount);
        number.onClick.AddListener(GoNumber);

    }
    private void OnDisable()
    {
        account.onClick.RemoveListener(GoAccount);
        number.onClick.RemoveListener(GoNumber);
    }

    public void GoAccount() {
        mainManager.ShowPanel(PanelType.AccountPanel).GetComponent<AccountManager>().Init();
    }

    public void GoNumber() {
        mainManager.ShowPanel(PanelType.CheckNumber).GetComponent<CheckNumber>().Init().Show();
    }

}

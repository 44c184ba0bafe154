/*
 * Shows the Deffence object while defence is held and hides it one second after release. The first
 * instance to run Start takes the static slot that the button calls through.
 */
using UnityEngine;
using System.Collections;

public class DeffenceController : MonoBehaviour
{
    public static DeffenceController instance;

    [SerializeField]
    GameObject Deffence;

    bool setDeffence;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void SetDeffence(bool setDeffence)
    {
        this.setDeffence = setDeffence;

        if (setDeffence)
        {
            // Cancelling a pending hide first means a release followed by a new press within one
            // second keeps the object visible instead of hiding it mid-hold.
            StopCoroutine("DefenceBackTime");
            Deffence.SetActive(true);
            Debug.Log("SetDefence True");
        }
        else
        {
            // The coroutine is started by name so that StopCoroutine with the same string can
            // cancel it.
            StartCoroutine("DefenceBackTime");
            Debug.Log("Not SetDefence False");
        }
    }

    IEnumerator DefenceBackTime()
    {
        yield return new WaitForSeconds(1f);

        Deffence.SetActive(false);
    }

}

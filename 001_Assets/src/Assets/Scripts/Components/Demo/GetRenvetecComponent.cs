/*
 * Exposes an update button field; Start is a coroutine that breaks immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


namespace Assets.Scripts.Components.Demo
{

public class GetRenvetecComponent : MonoBehaviour
{
    public Button UpdateButton;


    private IEnumerator Start()
    {

        yield break;

    }

}

}

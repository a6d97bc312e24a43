/*
 * MonoBehaviour holding a card id field; its Awake and SetInfo bodies are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class FightItem : MonoBehaviour
{
    private int cardid;
    void Awake()
    {

    }

    public void SetInfo(int id)
    {
    }
}

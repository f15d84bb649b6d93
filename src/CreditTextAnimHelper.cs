/*
 * An animation-driven proxy. Each frame it copies its scrollAmt to the credit text handler, and it
 * mirrors its own enable and disable onto the handler's object. Awake caches
 * CreditTextHandler.instance, so the handler's Awake must run first.
 */
using UnityEngine;

public class CreditTextAnimHelper : MonoBehaviour
{
    public float scrollAmt;

    private CreditTextHandler c;

    void Awake()
    {
        c = CreditTextHandler.instance;
    }

    void OnEnable()
    {
        c.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        c.gameObject.SetActive(false);
    }

    void Update()
    {
        c.scrollAmt = scrollAmt;
    }
}

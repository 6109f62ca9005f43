using UnityEngine;
using TMPro;


/// <summary>
/// Copies another label's text into this one every frame, so the mirror always shows whatever the
/// original currently shows.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class MirrorText : MonoBehaviour
{
    public TextMeshProUGUI original;

    TextMeshProUGUI own;

    // Start is called before the first frame update
    void Start()
    {
        own = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        own.text = original.text;
    }
}

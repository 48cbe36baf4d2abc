// Stand-in for TextMeshPro's text and input field: not its code, only the text that src/ reads and writes.
namespace TMPro;

public class TMP_Text : UnityEngine.Component { public string text; }

public class TMP_InputField : UnityEngine.Component { public string text; }

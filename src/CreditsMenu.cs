/*
 * Builds a scrolling credits roll from an XML resource and moves it upward in a loop. Start reads
 * the UI height, then loads the XML so that CreateElement stacks one label per CreditsEntry
 * downward from y = 0, and finally sets the panel clip to the screen's aspect. _yPos ends at minus
 * the total label height. Update uses that value to tell when the roll has fully passed, then
 * restarts it from below the screen.
 */
using Valbezo.Utils;
using UnityEngine;


public class CreditsMenu : MonoBehaviour
{
  [SerializeField]
  UIPanel _creditsPanel;

  [SerializeField]
  UIFont _font;

  [SerializeField]
  UIPanel _optionsPanel;

  private float _yPos;

  [SerializeField]
  float _fontSizeName = 30f;
  
  [SerializeField]
  float _fontSizeTitle = 50f;

  [SerializeField]
  float _fontSizeSubTitle = 40f;

  [SerializeField]
  float _fontSizeLegalMention = 30f;

  [SerializeField]
  Color _nameColor = Color.black;

  [SerializeField]
  Color _titleColor = Color.black;

  [SerializeField]
  Color _subTitleColor = Color.black;

  [SerializeField]
  Color _legalMentionColor = Color.black;


  [SerializeField]
  float _movingSpeed = 60f;

  /// <summary>
  /// Start replaces this with the UIRoot active height. Half of it plus 20 gives the off-screen
  /// start offset; for example, 1080 gives 560.
  /// </summary>
  private float _uiHeight = 1080f;

  private Vector3 HalfScreenSize
  {
    get
    {
      return new Vector3(0f, _uiHeight / 2 + 20, 0f);
    }
  }

  void Start()
  {
    _uiHeight = GetComponentInParent<UIRoot>().activeHeight;
    _yPos = 0f;
    LoadConfigXml();
    // Clip width is the height times the screen aspect: a 1080 UI on a 2340x1080 screen clips 2340
    // wide.
    GetComponent<UIPanel>().clipRange = new Vector4(0, 0, (_uiHeight * Screen.width) / Screen.height, _uiHeight);
  }

  void OnEnable()
  {
  }

  void OnDisable()
  {
  }


  public void Back()
  {
    NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _optionsPanel, ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
  }

  void onSwitchMiddle()
  {
    _creditsPanel.transform.localPosition = -HalfScreenSize;
  }

  /// <summary>
  /// Scrolls at _movingSpeed units per second until the panel rises past the total credits height
  /// plus half a screen, then snaps back below the screen. With 2000 units of labels and a 1080 UI,
  /// it restarts once y passes 2560.
  /// </summary>
  void Update()
  {
    if (_creditsPanel.transform.localPosition.y <= -_yPos + HalfScreenSize.y)
    {
      _creditsPanel.transform.localPosition += new Vector3(0f, _movingSpeed * Time.deltaTime, 0f);
    }
    else
    {
      _creditsPanel.transform.localPosition = -HalfScreenSize;
    }
  }

  /// <summary>
  /// Font size is applied as the label's local scale, and that same scale height is subtracted from
  /// _yPos, so each label sits directly under the previous one. An unknown type keeps the widget's
  /// default colour and scale.
  /// </summary>
  private void CreateElement(string sType, string sValue)
  {
    UILabel label = NGUITools.AddWidget<UILabel>(_creditsPanel.gameObject);
    label.font = _font;

    if (sType.Equals("Name"))
    {
      label.color = _nameColor;
      label.transform.localScale = new Vector3(_fontSizeName, _fontSizeName, 1);
    }

    if (sType.Equals("Title"))
    {
      label.color = _titleColor;
      label.transform.localScale = new Vector3(_fontSizeTitle, _fontSizeTitle, 1);
    }

    if (sType.Equals("SubTitle"))
    {
      label.color = _subTitleColor;
      label.transform.localScale = new Vector3(_fontSizeSubTitle, _fontSizeSubTitle, 1);
    }

    if (sType.Equals("LegalMention"))
    {
      label.color = _legalMentionColor;
      label.transform.localScale = new Vector3(_fontSizeLegalMention, _fontSizeLegalMention, 1);
    }
    

    label.text = sValue;
    label.transform.localPosition = new Vector3(0, _yPos, -1);
    label.effectColor = Color.black;
    label.effectDistance = new Vector2(2, 2);
    label.effectStyle = UILabel.Effect.Shadow;
    _yPos = _yPos - label.transform.localScale.y;

    _creditsPanel.AddWidget(label);
  }

  private void LoadConfigXml()
  {
    // Loaded from Resources at runtime. Entries are processed in document order, which is the
    // order they appear on screen.
    TextAsset loadedFile = (TextAsset)Resources.Load("Credits_Yeti");
    XMLParser xmlparser = new XMLParser(loadedFile.text);
    XMLElement head = xmlparser.Parse();

    if (head == null)
    {
      ValbezoDebug.LogError("[Credits] Unable to find or load the credits XML file!");
      return;
    }

    foreach (IXMLNode node in head.Children)
    {
      string type = null;
      string value = null;

      if (!node.value.Equals("CreditsEntry"))
      {
        ValbezoDebug.LogWarning("[Credits] Unexpected entry: " + node.value);
        continue;
      }

      // If an attribute appears twice, the last one wins; any other attribute is ignored.
      foreach (XMLAttribute attr in node.Attributes)
      {
        if (attr.name.Equals("type"))
        {
          type = attr.value;
        }
        else if (attr.name.Equals("value"))
        {
          value = attr.value;
        }
      }

      if (type == null || value == null)
      {
        ValbezoDebug.LogError("[Credits] Could not find required attributes 'type' and 'value' in CreditsEntry.");
        continue;
      }

      CreateElement(type, value);
    }
  }
}

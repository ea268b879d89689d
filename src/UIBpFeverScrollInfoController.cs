/*
 * Supplies the information bar's fever entry. It is valid only while GameManager reports a BP
 * fever, it marks itself ended once the fever stops, and it builds its message from the remaining
 * fever time.
 */
using System.Text;

public class UIBpFeverScrollInfoController : IScrollInfo
{
  bool isEnd;

  public void OnInitialize()
  {
    this.isEnd = false;
  }

  public void OnAppear(bool isScroll)
  {
    return;
  }

  public void OnUpdate()
  {
    if (!GameManager.Instance.IsBpFever)
      this.isEnd = true;
  }

  public void OnDisappear()
  {
    return;
  }

  public bool IsValid()
  {
    return GameManager.Instance.IsBpFever;
  }
  public bool IsEnd()
  {
    return isEnd;
  }

  public string GetMsg()
  {
    if (!GameManager.Instance.IsBpFever)
      return StringUtility.BP_FEVER_END_MESSAGE;

    var timespan = GameManager.Instance.GetBpFeverTimeLeft();
    var builder = new StringBuilder();
    // Minutes appear only when non-zero. Minutes and Seconds are TimeSpan components, so 2 min 5 s
    // shows as 2 minutes and 5 seconds.
    if (0 < timespan.Minutes)
    {
      builder.Append(timespan.Minutes);
      builder.Append(StringUtility.TIME_MINUTE);
    }
    builder.Append(timespan.Seconds);
    builder.Append(StringUtility.TIME_SEC);

    return string.Format(StringUtility.BP_FEVER_MESSAGE, builder.ToString());
  }

  public string GetUrl()
  {
    return null;
  }
}

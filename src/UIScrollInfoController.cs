/// <summary>
/// Information bar entry backed by a ScrollInfoModel. It is valid only while WWWManager's current
/// time lies within the model's begin and end times. After OnInitialize, each OnUpdate adds the
/// frame time until INFOMATION_BAR_WAIT_TIME is reached, and IsEnd then turns true; OnDisappear
/// ends it at once.
/// </summary>
public class UIScrollInfoController : IScrollInfo {
    private ScrollInfoModel model;
    private bool isEnd;
    private float counter;
    
    public UIScrollInfoController()
    {
    }

    public void Setup(ScrollInfoModel _model)
    {
        this.model = _model;
    }

    public void OnInitialize()
    {
        isEnd = false;
        counter = 0f;
    }

    public void OnAppear(bool _isScroll)
    {
    }

    public void OnUpdate()
    {
        if (GameUtility.INFOMATION_BAR_WAIT_TIME <= counter)
            isEnd = true;
        else
            counter += UnityEngine.Time.deltaTime;

    }

    public void OnDisappear()
    {
        this.isEnd = true;
    }

    public bool IsValid()
    {
        return GameUtility.IsInPeriod(model.beginAt, model.endAt, WWWManager.Instance.Now);
    }

    public bool IsEnd()
    {
        return isEnd;
    }

    public string GetMsg()
    {
        return model.msg;
    }

    public string GetUrl()
    {
        return model.url;
    }
}

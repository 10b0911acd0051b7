/// <summary>
/// Shows a summed quality as a slider filled within one of six value bands, each band with its own
/// sprites. setQuality stores the target pair (_bar, _quality). Update then moves the displayed
/// pair (_uiBar, _uiQuality) toward it each frame and swaps the sprites when the displayed value
/// enters another band.
/// </summary>
public class SmeltQualityBar : DCBase
{
    public UISlider qualityBar;

    /// <summary>
    /// Target band and quality; _uiBar and _uiQuality hold what the slider currently shows.
    /// </summary>
    private int _bar;
    private float _quality;

    private int _uiBar;
    private float _uiQuality;
    
    // smelt bar styles, index 0 is lower bound, index 1 is upper bound
    private float[,] _barStyleValue = new float[,] {
        { 0f, 145f },
        { 146f, 1040f },
        { 1041f, 4375f },
        { 4376f, 20420f },
        { 20421f, 37500f },
        { 37501f, 375000f }
    };
    
    /// <summary>
    /// Set next quality, but not display immediately if tween is true
    /// or else display immediately if tween is false
    /// </summary>
    public void setQuality(int sumQuality, bool tween)
    {
        float uiSumQuality = (float)sumQuality;
        int targetBar = findBarIndexByQuality(uiSumQuality);

        if (tween == false)
        {
            // Without tween both pairs are set together, so Update has nothing to animate.
            _bar = _uiBar = targetBar;
            _quality = _uiQuality = uiSumQuality;
            qualityBar.value = getBarValueByQuality(_quality, _bar);
            setBarStyle(_bar);
        }
        else
        {
            _bar = targetBar;
            _quality = uiSumQuality;
        }
    }
    
    public float getCurrentPercent()
    {
        return getBarValueByQuality(_quality, _bar) * 100f;
    }
    
    private float getBarValueByQuality(float sumQuality, int targetBar)
    {
        // Gives the fraction through the band: quality 500 falls in band 1 (146 to 1040), giving
        // (500 − 146) / 894 ≈ 0.40.
        return (sumQuality - _barStyleValue[targetBar, 0]) / (_barStyleValue[targetBar, 1] - _barStyleValue[targetBar, 0]);
    }
    
    private int findBarIndexByQuality(float sumQuality)
    {
        // from rank high to low
        for (int i = _barStyleValue.GetLength(0) - 1; i >= 0; i--)
        {
            // Scanning from the top band returns the highest band whose lower bound is reached.
            if (sumQuality >= _barStyleValue[i, 0])
            {
                return i;
            }
        }

        // bottom
        return 0;
    }
    
    private void setBarStyle(int targetBar)
    {
        (qualityBar.foregroundWidget as UISprite).spriteName = string.Format("q bar {0}", targetBar);
        (qualityBar.backgroundWidget as UISprite).spriteName = string.Format("q bar bg {0}", targetBar);
    }
    
    private void Update()
    {
        // whether quality changed or not
        if (_quality != _uiQuality)
        {
            float lower = _barStyleValue[_uiBar, 0];
            float upper = _barStyleValue[_uiBar, 1];
            
            // bar transition
            if (_bar != _uiBar)
            {
                // While the bands differ, the value moves linearly by twice the band's width per
                // second, so crossing a band takes about half a second.
                float step = (upper - lower) * UnityEngine.Time.deltaTime * 2f;
                if (_quality > _uiQuality)
                {
                    _uiQuality += step;
                }
                else
                {
                    _uiQuality -= step;
                }
            }
            // no transition
            else
            {
                // Within one band it eases with a deltaTime × 3 lerp and snaps to the target once
                // within 1.
                _uiQuality = UnityEngine.Mathf.Lerp(_uiQuality, _quality, UnityEngine.Time.deltaTime * 3f);
                
                // fix error
                if (UnityEngine.Mathf.Abs(_quality - _uiQuality) < 1f)
                {
                    _uiQuality = _quality;
                }
            }
            
            // check whether bar has to transition
            int uiBar = findBarIndexByQuality(_uiQuality);
            // Sprites are swapped only when the displayed value enters another band.
            if (uiBar != _uiBar)
            {
                _uiBar = uiBar;
                setBarStyle(_uiBar);
            }
            
            // update the UI bar value
            qualityBar.value = getBarValueByQuality(_uiQuality, _uiBar);
        }
    }
}

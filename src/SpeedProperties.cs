/*
 * Movement speed made from a per-instance base speed times one static ratio. Frozen forces both
 * the ratio and the speed to 0. Example: base 20 with ratio 0.5 gives Speed 10.
 */
using UnityEngine;

[System.Serializable]
public class SpeedProperties
{
    #region inspector Fields
    [SerializeField]
    private float _speed = 20f;
    #endregion

    #region Properties
    #endregion

    #region Fields
    private bool _frozen;
    /// <summary>
    /// Static, so one value is shared by every instance: setting it changes the speed of all of
    /// them at once.
    /// </summary>
    private static float _speedRatioFromSuperPowerAnimation = 1f;
    #endregion

    #region Constructor
    public float BaseSpeed
    {
        get
        { return _speed; }
        set
        {
            _speed = value;
        }
    }

    public static float SpeedRatioFromSuperPowerAnimation
    {
        get { return _speedRatioFromSuperPowerAnimation; }
        set { _speedRatioFromSuperPowerAnimation = value; }
    }

    public bool Frozen
    {
        get { return _frozen; }
        set { _frozen = value; }
    }

    public float SpeedRatio 
    {
        // Frozen wins over the ratio, so a frozen instance reports 0 whatever the ratio is.
        get { return _frozen ? 0f : _speedRatioFromSuperPowerAnimation; }
    }
    public float Speed 
    {
        get { return _frozen ? 0f : _speed * _speedRatioFromSuperPowerAnimation; }
    }


    #endregion

    #region Public methods
    #endregion

    #region SelfDelimited methods
    #endregion
}

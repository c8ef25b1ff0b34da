/*
 * Serializable pair of a crate pattern and its loot chance; the parameterless constructor leaves
 * both fields at their type defaults.
 */
using System;

[Serializable]
public class LootProperties
{
    #region Inspector field
    #endregion
    
    #region Public Fields
    public CratePattern cratePattern;
    public float lootChancePercentage;
    #endregion

    #region Getter/Setter
    #endregion

    #region Constructor
    public LootProperties(CratePattern cratePattern, float lootChancePercentage)
    {
        this.cratePattern = cratePattern;
        this.lootChancePercentage = lootChancePercentage;
    }
    public LootProperties() { }
    #endregion

    #region Public Methods
    #endregion
}

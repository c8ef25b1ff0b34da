/*
 * Cheat commands for a debug console, each taking its arguments as an object array. They end the
 * mission, log an achievement, load a level at a difficulty, set the player grade, give an item or
 * money, and apply every weapon upgrade.
 */
using System;
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public class DebugConsoleCheats : MonoBehaviour
{
    public void FinishMission(object[] args)
    {
        string victoryOrLoss = (string)args[0];
        // Any value other than "Victory" ends the mission as a loss.
        if (victoryOrLoss == "Victory")
        {
            WaveManager.Instance.HandleVictoryOrGameOverDebug(true);
        }
        else
        {
            WaveManager.Instance.HandleVictoryOrGameOverDebug(false);
        }
    }

    public void Achievement(object[] args)
    {
        String stat = args[0] as String;
        long? value = args[1] as long?;
        ValbezoDebug.Log("Achievement: " + stat + " " + value);
    }

    public void GoToLevel(object[] args)
    {
        // determine where to go
        string strLevel = (string)args[0];
        string strDifficulty = (string)args[1];


        // An empty level name does nothing. "Elite" maps to the hard mission, "Tuto" to the
        // tutorial, and any other text to easy.
        if (strLevel != string.Empty)
        {
            // setup variables
            if (strDifficulty == "Elite")
            {
                MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_HARD;
            }
            else if (strDifficulty == "Tuto")
            {
                MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
            }
            else
            {
                MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_EASY;
            }

            // load level
            LoadingSceneManager.StartLoadingLevel(strLevel);
        }
    }

    public void SetGrade(object[] args)
    {
        string strLevel = args[0].ToString();
        // args[0] is turned into text and parsed as the grade index, and total XP is reset to 0
        // along with it.
        int gradeIndex = Int32.Parse(strLevel);
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerLevelIndex", gradeIndex);
        UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "totalXp", 0);
    }

    public void GiveYetiUnleashed(object[] args)
    {
        Valbezo.Shop.Instance.GetGameItem("YetiUnleashedItem").SetOwnedCount(1);
    }

    public void FreeMoney(object[] args)
    {
        if(args.Length <=0)
        {
            ValbezoDebug.LogError("Not enough args");
            return;
        }  
        string moneyName = Valbezo.Shop.Instance.MoneyName;
        Valbezo.Shop shop =Valbezo.Shop.Instance;
        GameItem goldItem = shop.GetGameItem(moneyName);
        // args[0] must be a boxed long for the as-cast to yield a value.
        long? moneyNbr =  (args[0]) as long?;
        int amount =(int) moneyNbr.Value;
        
        
        bool result = goldItem.Give(amount);
        ValbezoDebug.Log("Shop.FreeMoney() returned: " + result + " for "+moneyNbr.Value);
    }

    public void UpgradeAllWeapons(object[] args)
    {
        foreach (AbstractWeapon.EWeapon eWeapon in AbstractWeapon.GetNonNullWeapons())
        {
            AbstractWeapon wpn = AbstractWeapon.GetInstance(eWeapon);
            if (wpn != null)
            {
                // Applies each upgrade listed for the weapon type, only for types that have an
                // instance.
                foreach (AbstractWeapon.UpgradeInfo ui in AbstractWeapon.weaponInfoByWeaponType[(int)eWeapon])
                {
                    wpn.Upgrade(ui.eUpgrade);
                }
            }
        }
    }
}

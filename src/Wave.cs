/*
 * Describes one group of spawned characters and paces its release. FromWaveConstructor builds a
 * template wave, and the constructors copy it for a given spawn and destination template and
 * character type. Start resets counters, and Update, called each frame, raises WaveSpawnEvent with
 * a rank-sized count every fTimeBetween. Live characters are counted through
 * ActuallySpawnACharacter and their death or end-climb events. Completion is reported through
 * WaveEndEvent, and TriggerEvent fires at most once per Start according to ENextWaveCondition. The
 * static events announce large and incrementing waves to listeners such as tutorials.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wave {
    #region Delegates & Events

    public delegate void TriggerNextWaveCallback(Wave sender);

    public delegate void WaveEndCallback(Wave sender);

    public delegate void WaveSpawnCallback(Wave sender, int nbChar);

    public enum ELootOverrideType {
        E_LOOT_OVERRIDE_TYPE_NONE,
        E_LOOT_OVERRIDE_TYPE_LAST_GUY,
        E_LOOT_OVERRIDE_TYPE_FIRST_GUY,
        E_LOOT_OVERRIDE_TYPE_RANDOM_GUY,
        E_LOOT_OVERRIDE_TYPE_ALL
    }

    public enum ENextWaveCondition {
        E_NEXT_WAVE_CONDITION_TIMER,
        E_NEXT_WAVE_CONDITION_FINISHED,
        E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT,
        E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT_FROM_THIS_WAVE,
        E_NEXT_WAVE_CONDITION_MANUAL
    }

    public event TriggerNextWaveCallback TriggerEvent;
    public event WaveSpawnCallback WaveSpawnEvent;
    public event WaveEndCallback WaveEndEvent;

    /// <summary>
    /// Raised from Start only for waves built with a large-wave type.
    /// </summary>
    public static event System.Action<Wave, WaveManager.ELargeWaveType>
        SpecialWaveHasStarted;

    /// <summary>
    /// Raised from Start only when an incrementer was passed to a constructor.
    /// </summary>
    public static event System.Action<Wave, WaveStatIncrement> IncrementWaveHasStarted;

    #endregion

    private List<DestinationZone.EDestinationZoneType> _preferedSDestinationZoneOrder =
        new List<DestinationZone.EDestinationZoneType>();

    private List<SpawnPoint.ESpawnPointType> _preferedSpawnPointOrder = new List<SpawnPoint.ESpawnPointType>();
    private Character.ECharacterType _characterType;
    private Character.ECharacterClass _characterClass;
    private int _totalNumberOfUnits = 10;
    private ELootOverrideType _lootOverrideType = ELootOverrideType.E_LOOT_OVERRIDE_TYPE_NONE;

    private CratePattern _overridenLootPattern;
    private float _overridenLootChance;
    private LootProperties _overridenLootProperties;
    
    private string _name = string.Empty;
    private ENextWaveCondition _nextWaveCondition;

    /// <summary>
    /// Wave-timer value at which the next rank is released; each release adds fTimeBetween.
    /// </summary>
    private float fNextSpawnTime;
    private float fTimeBetween = 0.5f;
    private float fWaveTimer;
    private float fWaveTimerTrigger = 1.0f;
    private bool bFinished;
    private bool bTrigger;
    /// <summary>
    /// Characters from this wave still alive and climbing; it drives the
    /// NOT_ANYONE_LEFT_FROM_THIS_WAVE condition.
    /// </summary>
    private int numberOfActiveEnemiesInThisWave;
    private int numberOfCharInARank = 3;
    /// <summary>
    /// Grows by a full rank on each release, even when the last rank is smaller, so it can pass the
    /// total: 10 units in ranks of 3 reach 12.
    /// </summary>
    private int virtualCurrentNumberOfSpawnedUnits;
    private bool _isLargeWave;
    private WaveManager.ELargeWaveType _largeWaveType;
    private WaveStatIncrement _incrementer;

    /// <summary>
    /// Init resets _isLargeWave and _incrementer, so these assignments must come after it in every
    /// overload.
    /// </summary>
    public Wave(Wave copy, SpawnAndDestinationTemplate template, Character.ECharacterType characterType,
        WaveManager.ELargeWaveType largeWaveType, WaveStatIncrement incrementer)
    {
        Init(copy, template, characterType);
        _isLargeWave = true;
        _largeWaveType = largeWaveType;
        _incrementer = incrementer;
    }
    
    public Wave(Wave copy, SpawnAndDestinationTemplate template, Character.ECharacterType characterType,
        WaveStatIncrement incrementer)
    {
        Init(copy, template, characterType);
        _incrementer = incrementer;
    }
    
    public Wave(Wave copy, SpawnAndDestinationTemplate template, Character.ECharacterType characterType,
        WaveManager.ELargeWaveType largeWaveType) {
        Init(copy, template, characterType);
        _isLargeWave = true;
        _largeWaveType = largeWaveType;
    }

    public Wave(Wave copy, SpawnAndDestinationTemplate template, Character.ECharacterType characterType) {
        Init(copy, template, characterType);
    }

    /// <summary>
    /// Other fields keep their initializers: 10 units, 0.5 between ranks, ranks of 3, trigger at
    /// 1.0, and the TIMER condition, the enum's first member.
    /// </summary>
    public Wave() {
        _lootOverrideType = ELootOverrideType.E_LOOT_OVERRIDE_TYPE_NONE;
       _overridenLootProperties = null;
    }

    public ELootOverrideType lootOverrideType {
        get { return _lootOverrideType; }
    }

    public LootProperties OverridenLootProperties {
        get { return _overridenLootProperties; }
    }

    public int totalNumberOfUnits {
        get { return _totalNumberOfUnits; }
    }

    public Character.ECharacterType characterType {
        get { return _characterType; }
    }

    public ENextWaveCondition nextWaveCondition {
        get { return _nextWaveCondition; }
    }

    public Character.ECharacterClass characterClass {
        get { return _characterClass; }
    }

    public List<DestinationZone.EDestinationZoneType> preferedDestinationZoneOrder {
        get { return _preferedSDestinationZoneOrder; }
    }

    public List<SpawnPoint.ESpawnPointType> preferedSpawnPointOrder {
        get { return _preferedSpawnPointOrder; }
    }

    /// <summary>
    /// Copies pacing, class, next-wave condition and loot settings from the template wave. The
    /// preference lists are fresh copies of the template's lists, so changing one wave's order
    /// leaves the template unchanged.
    /// </summary>
    private void Init(Wave copy, SpawnAndDestinationTemplate template, Character.ECharacterType characterType) {
        _isLargeWave = false;
        _incrementer = null;
        fTimeBetween = copy.fTimeBetween;
        _totalNumberOfUnits = copy._totalNumberOfUnits;
        numberOfCharInARank = copy.numberOfCharInARank;
        _nextWaveCondition = copy._nextWaveCondition;
        fWaveTimerTrigger = copy.fWaveTimerTrigger;
        _characterClass = copy._characterClass;
        _characterType = characterType;
        _preferedSDestinationZoneOrder =
            new List<DestinationZone.EDestinationZoneType>(template.preferedDestinationZoneOrder);
        _preferedSpawnPointOrder = new List<SpawnPoint.ESpawnPointType>(template.preferedSpawnPointOrder);
        _lootOverrideType = copy._lootOverrideType;
        _overridenLootPattern = copy._overridenLootPattern;
        _overridenLootChance = copy._overridenLootChance;
        // Builds a new LootProperties from the copied pattern and chance for each wave.
        _overridenLootProperties = new LootProperties(_overridenLootPattern, _overridenLootChance);

        // FromWaveConstructor starts the name with "(", so pattern P and template T give "(P@T)".
        _name = copy._name + "@" + template.name + ")";
    }

    /// <summary>
    /// A finished wave can be dropped once it has triggered the next wave, or at any time if its
    /// condition is MANUAL, because MANUAL never triggers here.
    /// </summary>
    public bool CanBeDisposed {
        get {
            return bFinished &&
                   (bTrigger || _nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL);
        }
    }

    public bool Finished {
        get { return bFinished; }
    }

    public bool lastSpawn {
        get { return virtualCurrentNumberOfSpawnedUnits >= _totalNumberOfUnits; }
    }
    
    public bool firstSpawn {
        // True while no more than one rank has been released, for example 3 with ranks of 3.
        get { return virtualCurrentNumberOfSpawnedUnits <= numberOfCharInARank; }
    }

    /// <summary>
    /// True for indexes in the last released rank: with 12 released and ranks of 3, that is indexes
    /// 9 through 11.
    /// </summary>
    public bool LastSpawnContainsIndex(int index) {
        return (virtualCurrentNumberOfSpawnedUnits - numberOfCharInARank <= index && virtualCurrentNumberOfSpawnedUnits > index);
    }
    
    /// <summary>
    /// Must run before Update; it clears all counters and flags, so a wave can be replayed.
    /// </summary>
    public void Start() {
        virtualCurrentNumberOfSpawnedUnits = 0;
        fWaveTimer = 0;
        fNextSpawnTime = 0;

        numberOfActiveEnemiesInThisWave = 0;

        bFinished = false;
        bTrigger = false;

        if (_isLargeWave && SpecialWaveHasStarted != null)
            SpecialWaveHasStarted(this, _largeWaveType);

        if (_incrementer != null && IncrementWaveHasStarted != null)
            IncrementWaveHasStarted(this, _incrementer);
    }

    public void Update() {
        fWaveTimer += Time.deltaTime;

        if (fWaveTimer >= fNextSpawnTime) {
            // The finished flag and WaveEndEvent are set only when WaveEndEvent has a listener.
            // FINISHED and NOT_ANYONE_LEFT both trigger the next wave at this point.
            if (virtualCurrentNumberOfSpawnedUnits >= _totalNumberOfUnits && WaveEndEvent != null) {
                bFinished = true;

                WaveEndEvent(this);

                if (_nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_FINISHED ||
                    _nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT) {
                    FireTriggerNextWaveEvent();
                }
            }

            // With 10 units in ranks of 3, the releases are 3, 3, 3 and then 1, because the upper
            // bound is the remaining units.
            int nbCharToSpawn = Mathf.Clamp(numberOfCharInARank, 1, _totalNumberOfUnits - virtualCurrentNumberOfSpawnedUnits);
            virtualCurrentNumberOfSpawnedUnits += numberOfCharInARank;

            fNextSpawnTime += fTimeBetween;

            if (WaveSpawnEvent != null) {
                WaveSpawnEvent(this, nbCharToSpawn);
            }
        }

        // TIMER triggers once the wave timer reaches fWaveTimerTrigger.
        // NOT_ANYONE_LEFT_FROM_THIS_WAVE needs every unit released and no live characters left.
        // FireTriggerNextWaveEvent keeps either from firing twice.
        if (_nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_TIMER && fWaveTimer >= fWaveTimerTrigger ||
            (_nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT_FROM_THIS_WAVE &&
             numberOfActiveEnemiesInThisWave <= 0 && virtualCurrentNumberOfSpawnedUnits >= _totalNumberOfUnits)) {
            FireTriggerNextWaveEvent();
        }
    }

    /// <summary>
    /// Called for each character actually created, so the live count follows real characters rather
    /// than the virtual spawn count.
    /// </summary>
    public void ActuallySpawnACharacter(Character ch) {
        numberOfActiveEnemiesInThisWave++;
        ch.SomethingHappenToThisCharacter += SomethingHappenedToACharacterOfThisWave;
    }

    public static Wave FromWaveConstructor(WaveConstructor construct, string patternName) {
        Wave wave = new Wave();

        wave._name = "(" + patternName;
        wave.fTimeBetween = construct.template.timeBetween;
        wave._totalNumberOfUnits = construct.template.totalNumberOfUnits;
        wave.numberOfCharInARank = construct.template.numberOfCharInARank;
        wave._characterClass = construct.template.characterClass;
        wave._nextWaveCondition = construct.nextWaveCondition;
        wave.fWaveTimerTrigger = construct.waveTimer;
        wave._lootOverrideType = construct.OverrideLootMethod;

        if (construct.OverrideLootMethod == ELootOverrideType.E_LOOT_OVERRIDE_TYPE_NONE)
            wave._overridenLootPattern = null;
        else
            wave._overridenLootPattern = (CratePattern)Object.Instantiate(construct.OverridenLootPattern);
        
        wave._overridenLootChance = construct.OverridenLootChance;
        
        return wave;
    }

    public static Wave DefaultWave() {
        return new Wave();
    }

    /// <summary>
    /// Only a real death or the end of a climb lowers the count, and the handler detaches, so one
    /// character cannot lower it twice.
    /// </summary>
    private void SomethingHappenedToACharacterOfThisWave(GameObject go, Character.ECharacterEventType eEventType) {
        if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED ||
            eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_END_CLIMBING) {
            numberOfActiveEnemiesInThisWave--;
            go.GetComponent<Character>().SomethingHappenToThisCharacter -=
                SomethingHappenedToACharacterOfThisWave;
        }
    }

    private void FireTriggerNextWaveEvent() {
        // bTrigger is set only when a listener exists, so a trigger with no listener can still
        // fire on a later call.
        if (!bTrigger && TriggerEvent != null) {
            bTrigger = true;
            TriggerEvent(this);
        }
    }

    public override string ToString() {
        return _name;
    }
}

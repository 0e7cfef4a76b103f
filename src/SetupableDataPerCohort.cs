/*
 * Inspector-editable group of GameplaySetupableBehaviour references under a display name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SetupableDataPerCohort {
    public string Name = "Empty";
    public List<GameplaySetupableBehaviour> SetupableBehaviourList = new List<GameplaySetupableBehaviour>();
}

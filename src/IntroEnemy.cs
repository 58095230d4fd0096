/*
 * Prop shown only in the dream: reality hides its object and dream shows it.
 */
using UnityEngine;
using UnityEngine.Events;

public class IntroEnemy : DreammableProp {
    protected override void TurnReality() {
        gameObject.SetActive(false);
    }

    protected override void TurnDream() {
        gameObject.SetActive(true);
    }
}

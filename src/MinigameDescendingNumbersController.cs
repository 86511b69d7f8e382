using System;
using UnityEngine;

public class MinigameDescendingNumbersController : MinigameController
{
    private bool[] buttonsStatus;
    private int[] activatedIndexes;
    private int[] validSequence;

    private int lastIndex;

    public int sequenceLength = 3;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Activate(MinigamesCoordinator minigamesCoordinator, UIMinigamesCoordinator uiMinigamesCoordinator, float duration)
    {
        base.Activate(minigamesCoordinator, uiMinigamesCoordinator, duration);
    }

    public override void Deactivate(float duration)
    {
        base.Deactivate(duration);
    }

    private void SubscribeToNotifications()
    {

    }

    private void UnsubscribeToNotifications()
    {

    }

    private void ButtonWasPressedEvent(Notification notification)
    {

    }

    /// <summary>
    /// Draws sequenceLength distinct values from 1 to 99. The loop only terminates when
    /// sequenceLength is at most 99.
    /// </summary>
    private void CreateSequence()
    {
        validSequence = new int[sequenceLength];
        int index = 0;
        int count = sequenceLength;

        do
        {
            int nextValue = UnityEngine.Random.Range(1, 100);
            bool hasContains = true;

            for (int i = 0; i < validSequence.Length; i++)
            {
                if (validSequence[i] == nextValue)
                {
                    hasContains = false;
                    break;
                }
            }

            if (hasContains)
            {
                validSequence[index] = nextValue;
                index += 1;
                count -= 1;
            }
        }
        while (count > 0);

        // Sorts the values so the expected order is largest first.
        Array.Sort<int>(validSequence, DescendingComparer);
    }

    public static int DescendingComparer(int i1, int i2)
    {
        if (i1 == i2)
        {
            return 0;
        }

        return (i1 > i2) ? -1 : 1;
    }
}

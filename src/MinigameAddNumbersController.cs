using System;
using UnityEngine;

public class MinigameAddNumbersController : MinigameController
{
    private bool[] buttonsStatus;
    private int[] activatedIndexes;
    private int[] validSequence;

    private int leftValue;
    private int rightValue;
    private int resultValue;

    private string defaultInstructions;

    private int sequenceLength = 6;

    public override void Start()
    {
        base.Start();

        defaultInstructions = InstructionText;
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
    /// Builds a sum of leftValue plus rightValue equal to resultValue, with the smaller random
    /// value on the left. For example 30 and 75 give 30 + 45 = 75, and equal values give a right
    /// value of 0.
    /// </summary>
    private void CreateOperation()
    {
        int firstValue =  UnityEngine.Random.Range(1, 100);
        int secondValue = UnityEngine.Random.Range(1, 100);

        resultValue = secondValue;
        leftValue = firstValue;

        if (firstValue > secondValue)
        {
            resultValue = firstValue;
            leftValue = secondValue;
        }

        rightValue = resultValue - leftValue;

        validSequence = new int[sequenceLength];
        int index = 0;
        int count = sequenceLength;

        // The answer occupies slot 0, and the other five slots are distinct distractors.
        validSequence[index++] = resultValue;
        count -= 1;

        do
        {
            int nextValue = UnityEngine.Random.Range(1, 100);
            bool hasContains = true;

            // Search for equal values and do not put this value in sequence.
            for (int i = 0; i < validSequence.Length; i++)
            {
                // Unfilled slots hold 0, which Range(1, 100) never returns, so only real entries
                // are matched.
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
    }
}

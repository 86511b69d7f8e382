/*
 * Runs a minigame where the player taps the result of an addition. CreateOperation picks two
 * addends and five distinct distractors, Activate shows all six values on randomly chosen buttons
 * and subscribes to button presses, and the first press completes or fails the minigame.
 * Deactivate hides those buttons and unsubscribes.
 */
using System;
using UnityEngine;

public class MinigameAddNumbersController : MinigameController
{
    [SerializeField]
    private MinigameNumberButton[] buttons;

    private bool[] buttonsStatus;
    private int[] activatedIndexes;
    private int[] validSequence;

    private int leftValue;
    private int rightValue;
    private int resultValue;

    /// <summary>
    /// Holds the unformatted instruction key captured in Start, because Activate overwrites
    /// instructions with formatted text.
    /// </summary>
    private string defaultInstructions;

    /// <summary>
    /// Six values: the result and five distractors.
    /// </summary>
    private int sequenceLength = 6;

    public override void Start()
    {
        base.Start();

        defaultInstructions = InstructionText;
    }

    public override void Reset()
    {
        for (int index = 0; index < buttons.Length; index++)
        {
            if (buttons[index] != null)
            {
                buttons[index].Reset();
            }
        }
    }

    public override void Activate(MinigamesCoordinator minigamesCoordinator, UIMinigamesCoordinator uiMinigamesCoordinator, float duration)
    {
        base.Activate(minigamesCoordinator, uiMinigamesCoordinator, duration);

        CreateOperation();

        // Shows the result and the distractors on randomly drawn free buttons; needs
        // buttons.Length >= sequenceLength.
        activatedIndexes = new int[sequenceLength];
        buttonsStatus = new bool[buttons.Length];
        int sequenceIndex = 0;
        // Draws random button indexes until six unused ones are found; validSequence[0] is the
        // result, so the correct answer lands on a random button.
        do
        {
            int buttonIndex = UnityEngine.Random.Range(0, buttons.Length);
            if (!buttonsStatus[buttonIndex])
            {
                buttons[buttonIndex].NumberValue = validSequence[sequenceIndex];
                buttons[buttonIndex].Show(true, duration);

                buttonsStatus[buttonIndex] = true;
                activatedIndexes[sequenceIndex] = buttonIndex;
                sequenceIndex++;
            }
        }
        while (sequenceIndex < sequenceLength);

        // The instructions hold the operation's format, e.g. "Tap the result: {0} + {1} = ?".
        instructions = string.Format(Localization.Get(defaultInstructions), leftValue, rightValue);

        SubscribeToNotifications();
    }

    public override void Deactivate(float duration)
    {
        base.Deactivate(duration);

        // Null when Deactivate comes before any Activate, in which case there are no buttons to
        // hide.
        if (activatedIndexes != null)
        {
            for (int index = 0; index < activatedIndexes.Length; index++)
            {
                buttons[activatedIndexes[index]].Hide(true, duration);
            }
        }

        activatedIndexes = null;
        buttonsStatus = null;
        validSequence = null;

        UnsubscribeToNotifications();
    }

    private void SubscribeToNotifications()
    {
        NotificationCenter.DefaultCenter.AddSubscriber(MinigameNumberButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent");
    }

    private void UnsubscribeToNotifications()
    {
        NotificationCenter.DefaultCenter.RemoveSubscriber(MinigameNumberButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent");
    }

    private void ButtonWasPressedEvent(Notification notification)
    {
        MinigameNumberButton button = (MinigameNumberButton)notification.Publisher;

        if (button != null)
        {
            // Only the button holding the result completes; any other fails.
            string notificationName = (button.NumberValue == resultValue) ? MinigameCompletedNotification : MinigameFailedNotification;
            NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, notificationName));
        }
    }

    /// <summary>
    /// Two values from 1 to 99 are drawn and the larger becomes the result. Example: 30 and 72 give
    /// result 72, leftValue 30 and rightValue 42, so "30 + 42" sums to 72; equal draws such as 50
    /// and 50 give a rightValue of 0.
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

        // The result fills slot 0, so the later duplicate check keeps every distractor different
        // from it.
        validSequence[index++] = resultValue;
        count -= 1;

        do
        {
            int nextValue = UnityEngine.Random.Range(1, 100);
            bool isNew = true;

            // Search for equal values and do not put this value in sequence.
            for (int i = 0; i < validSequence.Length; i++)
            {
                // Unfilled slots still hold 0, which never matches because every drawn value is at
                // least 1.
                if (validSequence[i] == nextValue)
                {
                    isNew = false;
                    break;
                }
            }

            if (isNew)
            {
                validSequence[index] = nextValue;
                index += 1;
                count -= 1;
            }
        }
        while (count > 0);
    }
}

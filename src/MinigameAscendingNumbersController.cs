/*
 * Runs a minigame where the player taps numbers in increasing order. Activate builds distinct
 * values from 1 to 99 sorted ascending, shows them on randomly chosen buttons and subscribes to
 * presses; each correct press advances lastIndex, the last one completes, and any wrong press
 * fails. Deactivate hides the shown buttons and unsubscribes.
 */
using System;
using UnityEngine;

public class MinigameAscendingNumbersController : MinigameController
{
    [SerializeField]
    private MinigameNumberButton[] buttons;

    private bool[] buttonsStatus;
    private int[] activatedIndexes;
    private int[] validSequence;

    /// <summary>
    /// The index in validSequence of the next value that must be pressed.
    /// </summary>
    private int lastIndex;

    /// <summary>
    /// Must not exceed the button count, or the placement loop cannot finish, and must not exceed
    /// 99, the number of distinct values Range(1, 100) yields.
    /// </summary>
    public int sequenceLength = 3;

    public override void Awake()
    {
        base.Awake();       
    }

    public override void Start()
    {
        base.Start();
        // Localized once here; unlike the addition minigame, the text is not formatted again on
        // each activation.
        instructions = Localization.Get(InstructionText);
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

        CreateSequence();
        // Restarts the expected position, so each activation starts from the smallest value.
        lastIndex = 0;

        // Shows the values on randomly drawn free buttons; needs buttons.Length >= sequenceLength.
        activatedIndexes = new int[sequenceLength];
        buttonsStatus = new bool[buttons.Length];
        int sequenceIndex = 0;
        // Each value goes to a random free button, so the screen position of a button says nothing
        // about its order.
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

        SubscribeToNotifications();
    }

    public override void Deactivate(float duration)
    {
        base.Deactivate(duration);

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
            // lastIndex is the next expected place in the sorted sequence; the last one completes.
            if (button.NumberValue == validSequence[lastIndex])
            {
                // Example: for 12, 58, 91, pressing 12 and then 58 raises lastIndex to 2, and
                // pressing 91 makes it 3, which completes the minigame.
                lastIndex++;
                if (lastIndex >= validSequence.Length)
                {
                    NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameCompletedNotification));
                }
            }
            else
            {
                // lastIndex is left unchanged on a wrong press.
                NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameFailedNotification));
            }
        }
    }

    /// <summary>
    /// Draws distinct values from 1 to 99 and sorts them. Example: draws 58, 12 and 91 become 12,
    /// 58, 91.
    /// </summary>
    private void CreateSequence()
    {
        validSequence = new int[sequenceLength];
        int index = 0;
        int count = sequenceLength;

        do
        {
            int nextValue = UnityEngine.Random.Range(1, 100);
            bool isNew = true;

            for (int i = 0; i < validSequence.Length; i++)
            {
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

        Array.Sort<int>(validSequence, AscendingComparer);
    }

    /// <summary>
    /// Returns -1 when i1 is smaller, giving ascending order with Array.Sort.
    /// </summary>
    public static int AscendingComparer(int i1, int i2)
    {
        if (i1 == i2)
        {
            return 0;
        }

        return (i1 < i2) ? -1 : 1;
    }
}

/// <summary>
/// Five callbacks, each given the PlayerObject involved: an eligibility check plus highlight and
/// interaction events.
/// </summary>
public interface IInteraction
{
    bool CanInteractive(PlayerObject target);
    void OnHighlighted(PlayerObject target);
    void OnCancelHighlight(PlayerObject target);
    void OnInteractionStart(PlayerObject target);
    void OnInteraction(PlayerObject target);
}

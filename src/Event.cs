/// <summary>
/// Defines open and close events for the weapon panel, each holding the PlayerObject passed to its
/// constructor.
/// </summary>
public class PanelWeaponOpenEvent : NorbeVex.Event {
    public PlayerObject player;
    public PanelWeaponOpenEvent(PlayerObject player) {
        this.player = player;
    }
}
public class PanelWeaponCloseEvent : NorbeVex.Event {
    public PlayerObject player;
    public PanelWeaponCloseEvent(PlayerObject player) {
        this.player = player;
    }
}

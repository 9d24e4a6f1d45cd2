namespace UpdateManager {
    public enum UpdateType {
        GameUnpaused, // Each frame while the game runs
        OnGui // Each GUI pass
    }
}

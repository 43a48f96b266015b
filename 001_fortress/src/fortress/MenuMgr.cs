namespace fortress {
    /// <summary>
    /// The game's menu manager under the newer half's name: fortress.MenuMgr.getInstance() is the
    /// global MenuMgr's instance.
    /// </summary>
    public class MenuMgr : global::MenuMgr {
    }
}

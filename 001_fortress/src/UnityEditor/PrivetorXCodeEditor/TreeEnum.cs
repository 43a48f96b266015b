/*
 * Lists six bases a path can be resolved against, from an absolute path to the SDK root.
 */
namespace UnityEditor.PrivetorXCodeEditor {
    public enum TreeEnum {
        ABSOLUTE,
        GROUP,
        BUILT_PRODUCTS_DIR,
        DEVELOPER_DIR,
        SDKROOT,
        SOURCE_ROOT
    }
}

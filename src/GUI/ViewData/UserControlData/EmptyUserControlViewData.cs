/*
 * Provides a workspace view model with an empty display name, built through the static Create
 * method.
 */
namespace TachiFox.GUI.ViewData.UserControlData
{
    class EmptyUserControlViewData: WorkspaceViewData
    {
        public static EmptyUserControlViewData Create()
        {
            return new EmptyUserControlViewData() { DisplayName = string.Empty };

        }
    }
}

/*
 * Declares per-frame update and render callbacks that take OpenTK frame event arguments.
 */
namespace ProgrammingStudio.Gui.V3Panels
{
    using OpenTK;

    public interface IV3Updateable
    {
        void OnUpdate(FrameEventArgs e);
    }

    public interface IV3Renderable
    {
        void OnRender(FrameEventArgs e);
    }
}

using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace ProgrammingStudio.Gui.V3Panels
{
    /// <summary>
    /// Defines a seperate virtual 3D-world
    /// </summary>
    class V3World : IV3Renderable, IV3Updateable
    {

        #region private attributes

        private List<IV3Renderable> renderables;
        private List<IV3Updateable> updateables;
        protected V3Player player;

        #endregion attributes

        /// <summary>
        /// Creates an empty world with a player.
        /// </summary>
        public V3World()
        {
            renderables = new List<IV3Renderable>();
            updateables = new List<IV3Updateable>();
            // The player starts 15 units along +Z, looking at the axes that cross at the origin.
            player = new V3Player(new Vector3(0,0,15));
        }


        #region Properties

        /// <summary>
        /// Returns the player.
        /// </summary>
        public V3Player Player { get { return player; } }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Adds the specified object to this world.
        /// </summary>
        /// <param name="obj">Object that will be updated and/ or rendered.</param>
        public void Add(object obj)
        {
            // Both checks run independently, so an object that is both updateable and renderable
            // lands in both lists.
            if (obj is IV3Updateable)
                updateables.Add((IV3Updateable)obj);
            if (obj is IV3Renderable)
                renderables.Add((IV3Renderable)obj);
        }

        #endregion Public Methods



        #region interface IV3Renderable und IV3Updateable
        /// <summary>
        /// Updates all updateable objects of this world.
        /// </summary>
        public void OnUpdate(FrameEventArgs e)
        {
            foreach (var updateable in updateables)
                updateable.OnUpdate(e);
        }
        /// <summary>
        /// Renders the coordinate system and all renderable objects of this world.
        /// </summary>
        public void OnRender(FrameEventArgs e)
        {

            // The camera view must be set before anything is drawn, or the axes and objects would
            // use the previous frame's view.
            player.Camera.SetView();
            this.RenderCoordinateSystem();
            // The hook runs after the axes and before the added objects, so subclasses draw
            // between them.
            this.OnRenderPreHook(e);

            // Objects are drawn in the order they were added.
            foreach (var renderable in renderables)
                renderable.OnRender(e);
            
        }
        #endregion interface IV3Renderable und IV3Updateable

        #region private Methoden

        /// <summary>
        /// Renders the XYZ axes
        /// </summary>
        private void RenderCoordinateSystem()
        {
            // Each axis is one line from -100 to +100 through the origin, so drawing them reaches
            // 100 units out on each side.
            GL.Begin(BeginMode.Lines);
                    GL.Color3(1.0f, 0.0f, 0.0f); // red X
                    GL.Vertex3(-100f, 0f, 0f);
                    GL.Vertex3(100f, 0f, 0f);

                    GL.Color3(0.0f, 1.0f, 0.0f); // green Y
                    GL.Vertex3(0f, -100f, 0f);
                    GL.Vertex3(0f, 100f, 0f);

                    GL.Color3(0.0f, 0.0f, 1.0f); // blue Z
                    GL.Vertex3(0f, 0f, -100f);
                    GL.Vertex3(0f, 0f, 100f);
                GL.End();
        }

        /// <summary>
        /// Hooks for Classes that override this World-Class.
        /// </summary>
        /// <param name="e">FrameEvent-Object used by Interface.</param>
        protected virtual void OnRenderPreHook(FrameEventArgs e)
        {
        }

        #endregion
    }
}

using System.Drawing;

namespace ChatApp.Model
{
    public class Shapes
    {
        /// <summary>
        /// Shape object to use with RichTextBox.
        /// </summary>
        /// <param name="_mouseDownPosition">Mouse Down Position where the shape will start drawing</param>
        /// <param name="_mouseMovePosition">Mouse Move Position where the shape will end drawing</param>
        public Shapes(Point _mouseDownPosition, Point _mouseMovePosition)
        {
            mouseDownPosition = _mouseDownPosition;
            mouseMovePosition = _mouseMovePosition;
        }

        /// <summary>
        /// Point is a value type, so later changes to the caller's Point never alter this shape.
        /// </summary>
        private Point mouseDownPosition;
        public Point MouseDownPosition
        {
            get { return mouseDownPosition; }
            set { mouseDownPosition = value; }
        }

        /// <summary>
        /// Not normalized against the start: (50,50) to (10,20) runs up and left.
        /// </summary>
        private Point mouseMovePosition;
        public Point MouseMovePosition
        {
            get { return mouseMovePosition; }
            set { mouseMovePosition = value; }
        }

    }

}

/*
 * Tracks one mouse drag: BeginDrag stores the mode and start point, UpdatePos moves the current
 * point, and the getters report the offset or size measured from the start.
 */
using MCXShape;

namespace MCXDesign
{
	public class TDragManager
	{
		public int DragMode;
		public int StartX,StartY;
		public int CurrX,CurrY;

		/// <summary>
		/// Base origin added to the drag offset by GetNewX and GetNewY, e.g. 40+(130-100)=70;
		/// BeginDrag resets it to zero.
		/// </summary>
		public int X0,Y0;

		public void BeginDrag(int Mode,int x,int y) {
			DragMode=Mode;
			StartX=x;
			StartY=y;
			CurrX=x;
			CurrY=y;
			X0=0;
			Y0=0;
		}
		
		public void UpdatePos(int x,int y) {
			CurrX=x;
			CurrY=y;
		}
		
		public int GetNewX() {
			return X0+(CurrX-StartX);
		}
		
		public int GetNewY() {
			return Y0+(CurrY-StartY);
		}
		
		public int Width() {
			return CurrX-StartX;
		}
		
		public int Height() {
			return CurrY-StartY;
		}
		
		public void EndDrag() {
			DragMode=0;
		}
		
		public bool Dragging() {
			return DragMode>0;
		}
		
	}
}

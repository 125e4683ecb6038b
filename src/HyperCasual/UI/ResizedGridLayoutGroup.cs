namespace HyperCasual.UI{using UnityEngine;public class ResizedGridLayoutGroup:UnityEngine.UI.GridLayoutGroup{public override void CalculateLayoutInputHorizontal(){//Resize the layout
Resize();//Perform the original tasks
base.CalculateLayoutInputHorizontal();}public override void CalculateLayoutInputVertical(){//Resize the layout
Resize();//Perform the original tasks
base.CalculateLayoutInputVertical();}public override void SetLayoutHorizontal(){//Resize the layout
Resize();//Perform the original tasks
base.SetLayoutHorizontal();}public override void SetLayoutVertical(){//Resize the layout
Resize();//Perform the original tasks
base.SetLayoutVertical();}RectTransform _transform;
RectTransform transform{get{//Check if not assigned
if(_transform==null)//Get the component
_transform=base.transform as RectTransform;//Return the component
return _transform;}}public void Resize(){//Check the constraint
switch(constraint){//// Fixed Column Count -> Fixed [count]
case Constraint.FixedColumnCount:{//Get the width of the transform
float targetWidth=transform.GetWidth()//Get the padding
-(padding.left+padding.right);//Actual size
//(width - spacing * (number of columns - 1)) / number of columns
if(constraintCount>0)//Adjust the target width
targetWidth=(targetWidth-((constraintCount-1)*spacing.x))/constraintCount;//Set the size of the cell
float targetHeight=0;//Has size?
if(cellSize.x!=0)//((Height/Width) * Target_Width)
targetHeight=(cellSize.y/cellSize.x)*targetWidth;//Adjust the size
cellSize=new Vector2(targetWidth,targetHeight);}break;//// Fixed Row Count -> Fixed [count]
case Constraint.FixedRowCount:{//Get the height of the transform
float targetHeight=transform.GetHeight()//Get the padding
-(padding.top+padding.bottom);//Actual size
//(height - spacing * (number of rows - 1)) / number of rows
if(constraintCount>0)//Adjust the target height
targetHeight=(targetHeight-((constraintCount-1)*spacing.y))/constraintCount;//Set the size of the cell
float targetWidth=0;//Has size?
if(cellSize.y!=0)//((Width/Height) * Target_Height)
targetWidth=(cellSize.x/cellSize.y)*targetHeight;//Adjust the size
cellSize=new Vector2(targetWidth,targetHeight);}break;}}}}

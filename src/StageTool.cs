/*
 * Picks a top-left position for a popup of size wid×hgt beside an anchor rectangle (ox, oy, ow,
 * oh) inside bounds. The order string holds eight digits, and each digit indexes one of eight
 * candidate spots. The first spot lying wholly inside bounds wins. Otherwise the first spot that
 * fits horizontally is slid to the top or bottom of bounds, and if none fits, zero is returned.
 */
using UnityEngine;

//关于界面布局显示的工具
public class StageTool
{
    public static string RECT_MENU = "54673210";
    public static string TIPS_MENU = "32705461";

    public static string MENU = "76543210";
    //固定显示位置
    public static Vector2 showFloatPosition(Rect bounds,int ox,int oy,int ow,int oh,int wid,int hgt,string order)
    {
        // Each entry is x, y and a flag: 1 pins the popup to the top of bounds in the fallback
        // pass, -1 to the bottom. For example, anchor (100,50,40,20) with a 60×30 popup puts entry
        // 0 at (40,20) and entry 3 at (140,70).
        int[][] MENU_CONSTANT = new int[][]{
            new int[]{ox - wid,oy - hgt,1},//0
            new int[]{ox + ow,oy - hgt,1},
            new int[]{ox - wid,oy + oh,-1},//2
            new int[]{ox + ow,oy + oh,-1},
            new int[]{ox,oy - hgt,1},
            new int[]{ox,oy + oh,-1},
            new int[]{ox - wid,oy,1},
            new int[]{ox + ow,oy,-1},
        };
        int tindex = 0;
        int position = 0;
        Rect currentPositon = new Rect(0,0,wid,hgt);
        char[] newOrder = order.ToCharArray();
        for (tindex = 0; tindex < 8; tindex++)
        {
            // Order must hold at least eight characters, each from 0 to 7, or the indexing throws.
            position = newOrder[tindex] - '0';
            var daPosition = MENU_CONSTANT[position];
            currentPositon.x = daPosition[0];
            currentPositon.y = daPosition[1];
            if (isContainsRect(bounds, currentPositon))
            {
                return new Vector2(currentPositon.x, currentPositon.y);
            }
        }

        for (tindex = 0; tindex < 8; tindex++)
        {
            position = newOrder[tindex] - '0';
            var daPosition = MENU_CONSTANT[position];
            currentPositon.x = daPosition[0];
            currentPositon.y = daPosition[1];
            //如果左右在内只要确定高度
            if (currentPositon.x >= bounds.x && currentPositon.xMax <= bounds.xMax && currentPositon.height <= bounds.height)
            {
                int xType = daPosition[2];
                //这是从上往下的
                if (xType > 0)
                {
                    currentPositon.y = bounds.y;
                }
                else //从下往上
                {
                    currentPositon.y = bounds.yMax - currentPositon.height;
                }
                return new Vector2(currentPositon.x, currentPositon.y);
            }

        }
        return Vector2.zero;

    }
    //是否包含矩形
    public static bool isContainsRect(Rect sour, Rect des)
    {
        // Touching edges still count as contained.
        if (sour.x <= des.x &&
            sour.xMax >= des.xMax &&
            sour.y <= des.y &&
            sour.yMax >= des.yMax)
            return true;
        return false;
    }
}

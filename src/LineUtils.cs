/*
 * Walks grid cells between two integer points and measures geometry on segments. The grid methods
 * step along the longer axis and carry an error sum that decides when the shorter axis moves; they
 * differ in which cells they return and in whether the endpoints are included. InLineLeft uses the
 * sign of a cross product, and PointToLineDistance gets the height of a triangle from its area.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画线算法的实现
/// </summary>
public static class LineUtils {
  /// <summary>
  /// 画线算法。（包含所有的点。）
  /// </summary>
  /// <param name="x0"></param>
  /// <param name="y0"></param>
  /// <param name="x1"></param>
  /// <param name="y1"></param>
  /// <returns></returns>
  public static List<int> GetPoints(int x0, int y0, int x1, int y1) {
    int dx = x1 - x0;
    int dy = y1 - y0;

    var sx = dx > 0 ? 1 : -1;
    var sy = dy > 0 ? 1 : -1;

    dx = System.Math.Abs(dx);
    dy = System.Math.Abs(dy);

    int err, i;
    var items = new List<int>();
    items.Add(x0);
    items.Add(y0);

    // Starting err at half the major span rounds the minor coordinate to the nearest cell. Example
    // (0,0)→(4,2): y steps at x=1 and at x=3, giving (0,0),(1,1),(2,1),(3,2),(4,2); equal points
    // give only the start pair.
    if (dx > dy) {
      err = dx >> 1;
      for (i = 1; i <= dx; ++i) {
        x0 += sx;
        err = err + dy;
        if (err >= dx) {
          y0 += sy;
          err = err - dx;
        }
        items.Add(x0);
        items.Add(y0);
      }
    } else {
      err = dy >> 1;
      for (i = 1; i <= dy; ++i) {
        y0 += sy;
        err = err + dx;
        if (err >= dy) {
          x0 += sx;
          err = err - dy;
        }
        items.Add(x0);
        items.Add(y0);
      }
    }
    return items;
  }

  /// <summary>
  /// 画线算法。（包含所有的点。）
  /// 没有判断。两个点之间的距离不要过大。从原点起始，允许正向(x1, y1)。
  /// </summary>
  /// <param name="x0"></param>
  /// <param name="y0"></param>
  /// <param name="x1"></param>
  /// <param name="y1"></param>
  /// <returns></returns>
  public static List<int> GetPointsAll(int x0, int y0, int x1, int y1) {
    var items = new List<int>();
    int dx = x1 - x0;
    int dy = y1 - y0;

    var sx = dx > 0 ? 1 : -1;
    var sy = dy > 0 ? 1 : -1;

    dx = System.Math.Abs(dx);
    dy = System.Math.Abs(dy);

    int i, cycle;
    // Axis-aligned lines include both endpoints, and identical points return the start once.
    if (dx == 0) {
      for (i = 0; i <= dy; ++i) {
        items.Add(x0);
        items.Add(y0);
        y0 += sy;
      }
      return items;
    }

    if (dy == 0) {
      for (i = 0; i <= dx; ++i) {
        items.Add(x0);
        items.Add(y0);
        x0 += sx;
      }
      return items;
    }

    // Sloped lines begin one step along the major axis, so the start cell itself is not added.
    // Each step adds the current cell and also its neighbour one step back on the major axis and
    // one step across.
    if (dx > dy) {
      cycle = 0;
      x0 += sx;
      for (i = 1; i < dx; ++i) {
        items.Add(x0);
        items.Add(y0);
        items.Add(x0 - sx);
        items.Add(y0 + sy);
        cycle += dy;
        if (cycle >= dx) {
          cycle -= dx;
          y0 += sy;
          items.Add(x0);
          items.Add(y0);
          if (cycle > 0) {
            items.Add(x0 - sx);
            items.Add(y0 + sy);
          }
        }
        x0 += sx;
      }
      items.Add(x0);
      items.Add(y0);
      items.Add(x0 - sx);
      items.Add(y0 + sy);
    } else {
      cycle = 0;
      y0 += sy;
      for (i = 1; i < dy; ++i) {
        items.Add(x0);
        items.Add(y0);
        items.Add(x0 + sx);
        items.Add(y0 - sy);
        cycle += dx;
        if (cycle >= dy) {
          cycle -= dy;
          x0 += sx;
          items.Add(x0);
          items.Add(y0);
          if (cycle > 0) {
            items.Add(x0 + sx);
            items.Add(y0 - sy);
          }
        }
        y0 += sy;
      }
      items.Add(x0);
      items.Add(y0);
      items.Add(x0 + sx);
      items.Add(y0 - sy);
    }
    return items;
  }

  /// <summary>
  /// 画线算法。（包含所有的点。）
  /// 没有判断。两个点之间的距离不要过大。从原点起始，允许正向(x1, y1)。
  /// </summary>
  /// <param name="x0"></param>
  /// <param name="y0"></param>
  /// <param name="x1"></param>
  /// <param name="y1"></param>
  /// <returns></returns>
  public static List<int[]> GetPointsAllFast(int x0, int y0, int x1, int y1) {
    // Returns cells between the points as two-element arrays: axis-aligned and sloped results
    // leave out both endpoints, while an exact diagonal includes the start and leaves out the end.
    // In the sloped branches, a step where the minor coordinate changes with zero remainder adds
    // no cell, and identical points give an empty list.
    var items = new List<int[]>();
    int dx = x1 - x0;
    int dy = y1 - y0;

    var sx = dx > 0 ? 1 : -1;
    var sy = dy > 0 ? 1 : -1;

    dx = System.Math.Abs(dx);
    dy = System.Math.Abs(dy);

    int i, cycle;
    if (dx == 0) {
      for (i = 1; i < dy; ++i) {
        y0 += sy;
        items.Add(new[] { x0, y0 });
      }
      return items;
    }

    if (dy == 0) {
      for (i = 1; i < dx; ++i) {
        x0 += sx;
        items.Add(new[] { x0, y0 });
      }
      return items;
    }

    if (dx == dy) {
      for (i = 0; i < dx; ++i) {
        items.Add(new[] { x0, y0 });
        x0 += sx;
        y0 += sy;
      }
    } else if (dx > dy) {
      cycle = 0;
      x0 += sx;
      for (i = 1; i < dx; ++i) {
        cycle += dy;
        if (cycle >= dx) {
          cycle -= dx;
          y0 += sy;
          if (cycle > 0) {
            items.Add(new[] { x0, y0 });
          }
        } else {
          items.Add(new[] { x0, y0 });
        }
        x0 += sx;
      }
    } else {
      cycle = 0;
      y0 += sy;
      for (i = 1; i < dy; ++i) {
        cycle += dx;
        if (cycle >= dy) {
          cycle -= dy;
          x0 += sx;
          if (cycle > 0) {
            items.Add(new[] { x0, y0 });
          }
        } else {
          items.Add(new[] { x0, y0 });
        }
        y0 += sy;
      }
    }
    return items;
  }

  /// <summary>
  /// 判断点是否在线段左侧。
  /// 线段（a, b）不能是同一个点。
  /// </summary>
  /// <param name="a"></param>
  /// <param name="b"></param>
  /// <param name="c"></param>
  /// <returns></returns>
  public static bool InLineLeft(Vector2 a, Vector2 b, Vector2 c) {
    // s is the z part of the cross product of (b−a) and (c−a); a positive value means c lies
    // counter-clockwise from a→b. Points on the line return false. Example a=(0,0), b=(1,0),
    // c=(0,1): s=1, so the result is true.
    var s = (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
    if (s > 0) {
      return true;
    }
    return false;
  }

  /// <summary>
  /// 线段外一点到线段的最短距离。
  /// 
  /// 使用海伦公式求面积，然后根据面积求高。
  /// 海伦：https://zh.wikipedia.org/zh-cn/%E6%B5%B7%E4%BC%A6%E5%85%AC%E5%BC%8F。 海伦，约公元50年（即西汉末年）亚历山大的著名通科学家。
  /// 
  /// 限：无重复点，无重复线。
  /// </summary>
  public static float PointToLineDistance(float line_x1, float line_y1, float line_x2, float line_y2, float cx, float cy) {
    float a = MathUtils.DistanceReal(line_x1, line_y1, line_x2, line_y2);
    float b = MathUtils.DistanceReal(line_x1, line_y1, cx, cy);
    float c = MathUtils.DistanceReal(line_x2, line_y2, cx, cy);
    // A point sitting on either endpoint has distance 0, and a zero-length segment reduces to the
    // distance to its single point.
    if (c <= .000001 || b <= .000001) {
      return 0;
    }
    if (a <= .000001) {
      return b;
    }
    float aa = a * a;
    float bb = b * b;
    float cc = c * c;
    // When the angle at the first endpoint is right or obtuse (c² ≥ a² + b²), that endpoint is the
    // closest point on the segment, so b is returned; the next test does the same for the second
    // endpoint.
    if (cc >= aa + bb) {
      return b;
    }
    if (bb >= aa + cc) {
      return c;
    }
    // Otherwise the foot of the perpendicular lies on the segment, and Heron's area gives the
    // height 2s/a. Example: segment (0,0)-(4,0) and point (2,2) give a=4, b=c=√8, area 4 and
    // distance 2.
    float p = (a + b + c) / 2;
    float s = (float)System.Math.Sqrt(p * (p - a) * (p - b) * (p - c));
    return (2 * s) / a;
  }
}

/*
 * Enumerates text encodings. nobomb is zero and means none, and the others count up from one.
 */
using UnityEngine;

// 编码类型
public enum Bomb
{
    nobomb = 0,                 // 没有编码
    utf_8,                      // UTF-8
    utf_16_big_endian,          // UTF-16 Big Endian
    utf_16_little_endian,       // UTF-16 Little Endian
    utf_32_big_endian,          // UTF-32 Big Endian
    utf_32_little_endian,       // UTF-32 Litlle Endian
}

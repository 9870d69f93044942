/*
 * Turns a loaded amount and a total into the text shown beside the loading bar.
 */
public delegate string ProgressFormater(float loaded, float total);

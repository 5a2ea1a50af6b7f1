/*
 * Called when something enters a FloorTrigger.
 */
public delegate void FloorCollisionTrigger();

/*
 * Declares the enums that describe a board item: its lifecycle state, the sub-step within a state,
 * its kind and the action it performs. Only the first member of each enum has an explicit value,
 * and the rest count up from it in declaration order.
 */
using System;
using UnityEngine;

// Etat de l'item
public enum MB_ItemState
{
	MB_ItemStateNone		= 0,
	MB_ItemStateDestroy,
	MB_ItemStateDestroyDone,
	MB_ItemStateRebirth,
	MB_ItemStateRebirthDone,
	MB_ItemStateWait,
	MB_ItemStateWaitDone,
}

public enum MB_ItemStateSub
{
	MB_ItemStateSub_Init		= 0,
	MB_ItemStateSub_Loop,
	MB_ItemStateSub_Exit,
}

// Type d'item
public enum MB_ItemType
{
	MB_ItemTypeBlank			= 0,
	MB_ItemTypeNumber,
	MB_ItemTypeOperation,
	MB_ItemTypeRecheck,
	MB_ItemTypeBomb,
	MB_ItemTypeFlame,
	MB_ItemTypeScissors,
	MB_ItemTypeKey,
	MB_ItemTypeJoker,
}

// Item action
public enum MB_ItemAction
{
	MB_ItemActionNone				= 0,
	MB_ItemActionNumber,
	MB_ItemActionOperationPlus,
	MB_ItemActionOperationMinus,
	MB_ItemActionRecheck,
	MB_ItemActionBombExplodes,
	MB_ItemActionBombExploded,
	MB_ItemActionJailKey,
	MB_ItemActionJoker,
}

/*
 * Fills a bar of mini-card buttons with the consumable cards the player can use right now in the
 * given room. Cards that act on the player (Berries, Bandage) take slots first, then cards placed
 * into the room (Torch, Ladder, Seeds). These kinds do not overlap, so a card takes at most one
 * slot. Clicking a button uses its card and calls UpdateData again with the same player and room,
 * so the bar is rebuilt against the new state.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class RoomActionsBar : MonoBehaviour
{
    [Header("- References")]

	[SerializeField] List<UIMiniCard> uiCards;

	public void UpdateData(Player player, Room room)
	{
		int cardIndex = 0;

		List<Card> cards = player.inventory.GetCards(new InventoryFilter(CardType.Consumable), false);

		foreach (Card card in cards)
		{
			// The slot bound is checked first, so a full bar never indexes past uiCards. A card
			// that does not qualify leaves cardIndex unchanged, which keeps the filled slots
			// packed at the front.
			if (cardIndex < uiCards.Count && TryConsumableCard(player, room, card, cardIndex))
            {
				cardIndex++;
            }
		}

        foreach (Card card in cards)
        {
            if (cardIndex < uiCards.Count && TryDeployableCard(player, room, card, cardIndex))
            {
                cardIndex++;
            }
        }

        // Caps the visible slots at four; cards past the last slot in uiCards are not tried.
        cardIndex = Mathf.Min(cardIndex, 4); // Display max 4 cards

        Utility.NormalizeItemsPool(ref uiCards, transform, cardIndex);
    }

    public void Toggle(bool active)
    {
        gameObject.SetActive(active);
    }

    private bool TryDeployableCard(Player player, Room room, Card card, int index)
	{
		// The cast expects every card returned by the consumable filter to carry a
		// ConsumableCardInfo.
		ConsumableCardInfo info = (ConsumableCardInfo)card.cardInfo;

		// A Torch is offered only in an unlit room with a free wall slot, a Ladder only when there
		// is a hole above, and Seeds only in a lit cave with a free floor slot.
		if (info.consumableType == ConsumableType.Torch && room.IsLighten == false && room.FreeSlots(ItemHolderType.Wall) > 0)
		{
			uiCards[index].InitRoomCard(card, (UIMiniCard clickedCard) =>
			{
				clickedCard.Card.Use();

				UpdateData(player, room);
			});

			return true;
		}
        else if (info.consumableType == ConsumableType.Ladder && room.HasHoleAbove() == true)
        {
            uiCards[index].InitRoomCard(card, (UIMiniCard clickedCard) =>
            {
                clickedCard.Card.Use();

                UpdateData(player, room);
            });

            return true;
        }
        else if (info.consumableType == ConsumableType.Seeds && room.Type == RoomType.Cave && room.IsLighten && room.FreeSlots(ItemHolderType.Floor) > 0)
        {
            uiCards[index].InitRoomCard(card, (UIMiniCard clickedCard) =>
            {
                clickedCard.Card.Use();

                UpdateData(player, room);
            });

            return true;
        }

        return false;
	}

    private bool TryConsumableCard(Player player, Room room, Card card, int index)
    {
        ConsumableCardInfo info = (ConsumableCardInfo)card.cardInfo;

        // Berries are offered only while hunger is below its maximum, and a Bandage only while the
        // player is bleeding.
        if (info.consumableType == ConsumableType.Berries && player.Hunger != player.MaxHunger)
        {
            uiCards[index].InitRoomCard(card, (UIMiniCard clickedCard) =>
            {
                clickedCard.Card.Use();

                UpdateData(player, room);
            });

            return true;
        }
        else if (info.consumableType == ConsumableType.Bandage && player.HasStatus(StatusType.Bleeding) == true)
        {
            uiCards[index].InitRoomCard(card, (UIMiniCard clickedCard) =>
            {
                clickedCard.Card.Use();

                UpdateData(player, room);
            });

            return true;
        }

        return false;
    }
}

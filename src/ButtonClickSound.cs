/*
 * Plays a click sound when the object's button is clicked, hooking PlayClickSound to the
 * EventTrigger's PointerClick entry if an EventTrigger exists, otherwise to the Button's onClick.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonClickSound : MonoBehaviour
{
	public AudioSource audioSource;
	public SoundEntity clickSound;

	public void Awake ()
	{
		EventTrigger trigger = GetComponent<EventTrigger>();

		if (trigger != null)
		{
			Button button = GetComponent<Button>();

			var clickEntry = trigger.triggers.SingleOrDefault(a => a.eventID == EventTriggerType.PointerClick);
			if (clickEntry != null)
				clickEntry.callback.AddListener((BaseEventData _) => 
				{ 
					this.PlayClickSound(button); 
				});
		}
		else
		{
			Button button = GetComponent<Button>();

			if (button != null)
				button.onClick.AddListener(() => 
				{ 
					this.PlayClickSound(button); 
				});
		}
	}

	public void PlayClickSound(Button button)
	{
		// A null button still plays; only a button that is not interactable stays silent.
		if (button != null && !button.interactable)
			return;

		if (audioSource == null)
			clickSound.Play();
		else
			SoundManager.PlayOneShot(this.audioSource, this.clickSound);
	}
}

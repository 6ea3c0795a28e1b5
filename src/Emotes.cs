/*
 * Runs the in-match emote menu: it slides the menu panels open or closed, fades the buttons in or
 * out, and shows the chosen emote above a fighter. A button press is sent by RPC to every client,
 * carrying whether the sender is master. The master's emote goes to the left icon and any other
 * client's to the right one. Offline, the call is made locally and always uses the left icon. The
 * startSpawn message binds each icon to its fighter's transform.
 */
using System;
using Person;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Emotes : MonoBehaviour
{
	public EmoteButton[] buttons;

	public GameObject emoteLeft;

	public GameObject emoteRight;

	public Vector2 bodyOffset;

	public float animTime;

	public SLayout center;

	public SLayout down;

	public float height;

	/// <summary>
	/// Resting y positions captured in Start; OpenAll moves the panels down by height from these,
	/// and CloseAll returns them here.
	/// </summary>
	private float centerStartY;

	private float downStartY;

	private SpriteRenderer leftRend;

	private SpriteRenderer rightRend;

	internal EmoteIcon iconLeft;

	internal EmoteIcon iconRight;

	internal PhotonView photonView;

	/// <summary>
	/// Start also sets up each button through AddButton, which leaves the buttons transparent and
	/// unclickable until OpenAll runs.
	/// </summary>
	private void Start()
	{
		centerStartY = center.position.y;
		downStartY = down.position.y;
		leftRend = emoteLeft.GetComponent<SpriteRenderer>();
		rightRend = emoteRight.GetComponent<SpriteRenderer>();
		iconLeft = emoteLeft.GetComponent<EmoteIcon>();
		iconRight = emoteRight.GetComponent<EmoteIcon>();
		photonView = PhotonView.Get(this);
		for (int i = 0; i < buttons.Length; i++)
		{
			AddButton(buttons[i], i);
		}
	}

	/// <summary>
	/// The fighters are all spawned by the match start, so the icons take their players then.
	/// </summary>
	private void OnStartSpawn()
	{
		if (PhotonNetwork.IsConnected)
		{
			UpdatePlayers();
		}
		else
		{
			SetLocalPlayer(Player.LocalPlayerInstance.transform);
		}
	}

	/// <summary>
	/// The startSpawn listener is registered only while this component is enabled.
	/// </summary>
	private void OnEnable()
	{
		Messenger.AddListener("startSpawn", OnStartSpawn);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("startSpawn", OnStartSpawn);
	}

	/// <summary>
	/// Any running animation is cancelled first, so the new open target replaces a half-finished
	/// close.
	/// </summary>
	public void OpenAll()
	{
		if (center.isAnimating)
		{
			center.CancelAnimations();
		}
		if (down.isAnimating)
		{
			down.CancelAnimations();
		}
		center.Animate(animTime, delegate
		{
			center.position = new Vector2(center.position.x, centerStartY - height);
			// With height 100, center moves 100 units down and grows to 101 units tall; CloseAll
			// restores the start y and a height of 1.
			center.height = height + 1f;
		});
		down.Animate(animTime, delegate
		{
			down.position = new Vector2(down.position.x, downStartY - height);
		});
		for (int j = 0; j < buttons.Length; j++)
		{
			if (buttons[j].sl.isAnimating)
			{
				buttons[j].sl.CancelAnimations();
			}
			buttons[j].sl.Animate(animTime, delegate
			{
				buttons[j].sl.color = Color.white;
			});
			// Buttons accept pointer input only while the menu is open; CloseAll turns this off
			// again.
			buttons[j].im.raycastTarget = true;
		}
	}

	public void CloseAll()
	{
		if (center.isAnimating)
		{
			center.CancelAnimations();
		}
		if (down.isAnimating)
		{
			down.CancelAnimations();
		}
		center.Animate(animTime, delegate
		{
			center.position = new Vector2(center.position.x, centerStartY);
			center.height = 1f;
		});
		down.Animate(animTime, delegate
		{
			down.position = new Vector2(down.position.x, downStartY);
		});
		for (int j = 0; j < buttons.Length; j++)
		{
			if (buttons[j].sl.isAnimating)
			{
				buttons[j].sl.CancelAnimations();
			}
			// Buttons fade out in half the time the panels take to close.
			buttons[j].sl.Animate(animTime / 2f, delegate
			{
				buttons[j].sl.color = new Color(1f, 1f, 1f, 0f);
			});
			buttons[j].im.raycastTarget = false;
		}
	}

	/// <summary>
	/// Each button gets a PointerDown entry that sends the emote along with the current master flag
	/// and the button's stored index.
	/// </summary>
	private void AddButton(EmoteButton button, int i)
	{
		button.sl.color = new Color(1f, 1f, 1f, 0f);
		buttons[i].im.raycastTarget = false;
		button.index = i;
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener(delegate
		{
			CallEmote(PhotonNetwork.IsMasterClient, button.index);
		});
		button.trigger.triggers.Add(entry);
	}

	/// <summary>
	/// Online, the emote counts toward stats and is broadcast to all clients, the sender included;
	/// offline it is applied directly. In both cases the menu closes afterwards.
	/// </summary>
	private void CallEmote(bool isMaster, int index)
	{
		if (PhotonNetwork.IsConnected)
		{
			SetEmoteStatistic();
			photonView.RPC("CallEmoteRPC", RpcTarget.All, isMaster, index);
		}
		else
		{
			CallEmoteRPC(isMaster, index);
		}
		CloseAll();
	}

	/// <summary>
	/// Picks the icon side from the sender's master flag, so every client places a given player's
	/// emote on the same side.
	/// </summary>
	[PunRPC]
	private void CallEmoteRPC(bool isMaster, int index)
	{
		if (PhotonNetwork.IsConnected)
		{
			if (isMaster)
			{
				SetLeftIcon(index);
			}
			else
			{
				SetRightIcon(index);
			}
		}
		else
		{
			SetLeftIcon(index);
		}
	}

	/// <summary>
	/// Finds the button whose index matches and shows its sprite. The object is deactivated and
	/// then reactivated so that EmoteIcon restarts its scale animation even while an earlier emote
	/// is still showing.
	/// </summary>
	private void SetLeftIcon(int index)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if (index != buttons[i].index)
			{
				continue;
			}
			emoteLeft.SetActive(false);
			iconLeft.enabled = false;
			leftRend.sprite = buttons[i].icon;
			emoteLeft.SetActive(true);
			iconLeft.enabled = true;
			break;
		}
	}

	private void SetRightIcon(int index)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if (index != buttons[i].index)
			{
				continue;
			}
			emoteRight.SetActive(false);
			iconRight.enabled = false;
			rightRend.sprite = buttons[i].icon;
			emoteRight.SetActive(true);
			iconRight.enabled = true;
			break;
		}
	}

	/// <summary>
	/// Any Player owned by the master client goes to the left icon and each other Player to the
	/// right one; if several non-master players exist, the last one found wins.
	/// </summary>
	public void UpdatePlayers()
	{
		if (PhotonNetwork.IsConnected)
		{
			foreach (Player player in UnityEngine.Object.FindObjectsOfType<Player>())
			{
				if (PhotonView.Get(player).Owner == PhotonNetwork.MasterClient)
				{
					iconLeft.player = player.transform;
				}
				else
				{
					iconRight.player = player.transform;
				}
			}
		}
		iconLeft.offset = bodyOffset;
		iconRight.offset = bodyOffset;
	}

	/// <summary>
	/// Offline only the left icon is used, so only it gets a target.
	/// </summary>
	public void SetLocalPlayer(Transform tr)
	{
		iconLeft.player = tr;
		iconLeft.offset = bodyOffset;
	}

	/// <summary>
	/// Counts one taunt in PlayFab stats, sent to the server, and one in daily quest statistics.
	/// </summary>
	private void SetEmoteStatistic()
	{
		PlayFabStats.instance.IncrementLocalStat(StatName.taunt, 1, isNeedSendToServer: true);
		DailyQuestData.Instance.AddStatistic(DailyStatName.useTaunt, 1);
	}
}

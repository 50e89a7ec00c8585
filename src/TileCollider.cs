/*
 * Passes each trigger entry to csTile along with this collider's direction, but only when both
 * csTile and the other object have a tag.
 */
using UnityEngine;

public class TileCollider : MonoBehaviour
{
	public Tile csTile;

	public enum enumDirection
	{
		UP, DOWN, LEFT, RIGHT
	}
	public enumDirection direction;

	void OnTriggerEnter(Collider other)
	{
		if (csTile.gameObject.tag != "Untagged" && other.gameObject.tag != "Untagged")
		{
			csTile.ActivateCollider(direction, other.GetComponent<Tile>());
		}
	}

	void Awake()
	{
	}

	void Start()
	{

	}

	void Update()
	{

	}
}

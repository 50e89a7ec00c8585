/*
 * Moves and turns the rabbit between tiles and plays its sounds, using GameManager for the current
 * tile, direction and audio. SetDirection records the target tile and must run before MoveRabbit,
 * which tweens to that tile's position. EndJump then passes GameManager's enumCurrent to that
 * tile's Chain.
 */
using UnityEngine;

public class RabbitScript : MonoBehaviour {
	/// <summary>
	/// World position of the target tile; stays at the origin until SetDirection runs.
	/// </summary>
	Vector3 v3Direction = new Vector3(0, 0, 0);

	public void MoveRabbit() {
	  LeanTween.move(gameObject, v3Direction, 0.2f);
	}

	public void EndJump() {
		GameManager.s_Instance.goCurrentTile.GetComponent<Tile>().Chain(GameManager.s_Instance.enumCurrent);
	}

	public void RabbitJump() {

	}

	public void RabbitTunnel() {
		GameManager.s_Instance.asSFX.PlayOneShot(GameManager.s_Instance.acRabbitTunnel);
	}

	public void RabbitLand() {
		if(GameManager.s_Instance.goCurrentTile.GetComponent<Tile>().tileType == Tile.enumType.BRIDGE) {
			GameManager.s_Instance.asSFX.PlayOneShot(GameManager.s_Instance.acRabbitRoad);
		} else {
			GameManager.s_Instance.asSFX.PlayOneShot(GameManager.s_Instance.acRabbitLand);
		}
	}

	public void SetDirection(GameObject p_goDirection, TileCollider.enumDirection p_enumDirection) {
		v3Direction = p_goDirection.transform.position;
		GameManager.s_Instance.SetDirection(p_enumDirection);
		GameManager.s_Instance.goCurrentTile = p_goDirection;

		// Turns the rabbit about the Y axis: UP 0, RIGHT 90, DOWN 180, LEFT -90; other values keep
		// the current rotation.
		switch (p_enumDirection) {
			case TileCollider.enumDirection.UP:
				gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
				break;
			case TileCollider.enumDirection.DOWN:
				gameObject.transform.localRotation = Quaternion.Euler(0, 180, 0);
				break;
			case TileCollider.enumDirection.LEFT:
				gameObject.transform.localRotation = Quaternion.Euler(0, -90, 0);
				break;
			case TileCollider.enumDirection.RIGHT:
				gameObject.transform.localRotation = Quaternion.Euler(0, 90, 0);
				break;
		}
	}
}

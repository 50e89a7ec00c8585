using UnityEngine;

/// <summary>
/// A tile of the stage board, tagged puzzle, bridge, stop, tunnel or directional. Its four
/// TileCollider children record the neighbour on each side. Before the game starts a tap summons
/// the rabbit; then a tap on a neighbour whose arrow is shown moves it there. Landing grows the
/// tile's grass; bridges and directional tiles send the rabbit on, a tunnel brings it out at its
/// paired well, and any other tile stops it.
/// </summary>
public class Tile : MonoBehaviour
{
    public enum enumType
    {
        PUZZLE,
        BRIDGE,
        STOP,
        TUNNEL,
        DIRECTIONAL
    }
    public enumType tileType;
    public bool bActivated;

    public GameObject goGrass;
    // Arrows and neighbours are indexed by TileCollider.enumDirection: UP, DOWN, LEFT, RIGHT.
    public GameObject[] goArrows = new GameObject[4];
    public Tile[] tileNeighbours = new Tile[4];
    // The paired well of a tunnel.
    public Tile tilePair;
    // Where a directional tile sends the rabbit.
    public TileCollider.enumDirection direction;
    private TileCollider.enumDirection enumStartDirection;
    private Material matWell;

    // A quarter turn clockwise from UP, DOWN, LEFT and RIGHT.
    private static readonly TileCollider.enumDirection[] clockwise =
    {
        TileCollider.enumDirection.RIGHT,
        TileCollider.enumDirection.LEFT,
        TileCollider.enumDirection.UP,
        TileCollider.enumDirection.DOWN
    };

    void Awake()
    {
        tileType = (enumType)System.Enum.Parse(typeof(enumType), gameObject.tag.ToUpper());
        enumStartDirection = direction;
        matWell = GetComponent<MeshRenderer>().material;
    }

    void Start()
    {
        if (tileType == enumType.DIRECTIONAL)
        {
            GameManager.s_Instance.DirectionalEvent += Turn;
        }
    }

    void OnDestroy()
    {
        if (tileType == enumType.DIRECTIONAL)
        {
            GameManager.s_Instance.DirectionalEvent -= Turn;
        }
    }

    void Turn()
    {
        direction = clockwise[(int)direction];
    }

    public void ActivateCollider(TileCollider.enumDirection p_Direction, Tile p_Tile)
    {
        tileNeighbours[(int)p_Direction] = p_Tile;
    }

    /// <summary>
    /// The neighbour on that side may be entered when it is there, not grown and not the tile the
    /// rabbit started on.
    /// </summary>
    bool CanEnter(TileCollider.enumDirection p_Direction)
    {
        Tile next = tileNeighbours[(int)p_Direction];
        return next != null && !next.bActivated && next != GameManager.s_Instance.originTileSelected;
    }

    /// <summary>
    /// Called on a tap: a neighbour of the rabbit's tile with its arrow shown is a move, and before
    /// the game starts any other tile takes the rabbit.
    /// </summary>
    public void SelectedTile()
    {
        Tile current = GameManager.s_Instance.tileSelected;
        for (int i = 0; current != null && i < current.tileNeighbours.Length; i++)
        {
            if (current.tileNeighbours[i] == this && current.goArrows[i].activeSelf)
            {
                if (GameManager.s_Instance.IsFirstChain())
                {
                    GameManager.s_Instance.GameStart(current);
                }
                current.ShowArrows(false);
                Jump((TileCollider.enumDirection)i);
                return;
            }
        }
        if (!GameManager.s_Instance.Started())
        {
            GameManager.s_Instance.SelectTile(this);
        }
    }

    /// <summary>
    /// The rabbit turns toward this tile and hops onto it; it lands and chains just after the 0.2 s hop.
    /// </summary>
    void Jump(TileCollider.enumDirection p_Direction)
    {
        RabbitScript rabbit = GameManager.s_Instance.goRabbit.GetComponent<RabbitScript>();
        rabbit.SetDirection(gameObject, p_Direction);
        rabbit.RabbitJump();
        rabbit.MoveRabbit();
        GameManager.s_Instance.asSFX.PlayOneShot(GameManager.s_Instance.acRabbitHop);
        rabbit.Invoke("RabbitLand", 0.25f);
        rabbit.Invoke("EndJump", 0.25f);
    }

    /// <summary>
    /// The rabbit has landed here, coming the given way.
    /// </summary>
    public void Chain(TileCollider.enumDirection p_Direction)
    {
        bActivated = true;
        goGrass.SetActive(true);
        if (tileType == enumType.PUZZLE)
        {
            GameManager.s_Instance.ActivateTile(true);
        }

        if (tileType == enumType.BRIDGE && CanEnter(p_Direction))
        {
            tileNeighbours[(int)p_Direction].Jump(p_Direction);
        }
        else if (tileType == enumType.DIRECTIONAL && CanEnter(direction))
        {
            tileNeighbours[(int)direction].Jump(direction);
        }
        else if (tileType == enumType.TUNNEL)
        {
            WellIsUsed(true);
            tilePair.WellIsUsed(true);
            tilePair.bActivated = true;
            GameManager.s_Instance.goRabbit.transform.position = tilePair.transform.position;
            GameManager.s_Instance.goCurrentTile = tilePair.gameObject;
            GameManager.s_Instance.goRabbit.GetComponent<RabbitScript>().RabbitTunnel();
            GameManager.s_Instance.SelectTile(tilePair, true);
        }
        else
        {
            GameManager.s_Instance.SelectTile(this, true);
        }
    }

    /// <summary>
    /// Shows an arrow on each side the rabbit can leave by; once the game has started, no way out
    /// before the stage is won is game over.
    /// </summary>
    public void ShowArrows(bool p_bShow)
    {
        GameManager.s_Instance.ResetArrowCounter(true);
        for (int i = 0; i < goArrows.Length; i++)
        {
            bool b_way = p_bShow && CanEnter((TileCollider.enumDirection)i);
            goArrows[i].SetActive(b_way);
            GameManager.s_Instance.ReduceArrowCounter(!b_way);
        }
        if (p_bShow && GameManager.s_Instance.GetArrowCounter() == 0 && GameManager.s_Instance.Started() && !GameManager.s_Instance.bGameEnd)
        {
            GameManager.s_Instance.GAMEOVER();
        }
    }

    public void WellIsUsed(bool p_bUsed)
    {
        GetComponent<MeshRenderer>().material = p_bUsed ? GameManager.s_Instance.matGreyWell : matWell;
    }

    /// <summary>
    /// The tile as the stage began: not grown, no arrows, its first direction.
    /// </summary>
    public void Reset()
    {
        bActivated = false;
        goGrass.SetActive(false);
        ShowArrows(false);
        direction = enumStartDirection;
    }
}

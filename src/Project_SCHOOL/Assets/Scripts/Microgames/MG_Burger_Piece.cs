/*
 * Forwards its configured piece type to the burger microgame whenever AddPieceToBurger is invoked,
 * for example from a click event.
 */
using UnityEngine;

public class MG_Burger_Piece : MonoBehaviour
{
    [SerializeField] private MG_Burger.BurgerPiece _pieceType;

    [Space]
    [SerializeField] private MG_Burger _mg; 


    public void AddPieceToBurger()
    {
        _mg.UpdateBurger(_pieceType);
    }
}

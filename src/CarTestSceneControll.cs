/*
 * Holds the scene references for a car viewing screen. These are the garage car and its camera,
 * scroll views for colours and cars, labels and gauge sprites for the car's stats and price, and a
 * buy button. It also keeps the selected car cell and lists of car and colour cells.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarTestSceneControll : MonoBehaviour
{
    [SerializeField]
    private CarInGarage carInGarage;

    [SerializeField]
    private MyCarCamera myCarCamera;

    [SerializeField]
    private UIScrollView colorScrollView;

    [SerializeField]
    private UIScrollView carsScrollView;

    //UI Setting
    public StarBar carGradeStarBar;
    public UILabel carNameLabel;
    public UILabel performanceLabel;
    public UILabel buyPriceLabel;


    [SerializeField]
    private UILabel accLabel;

    [SerializeField]
    private UILabel driftLabel;

    [SerializeField]
    private UILabel maxSpeedLabel;

    [SerializeField]
    private UILabel stabilityLabel;

    [SerializeField]
    private UISprite accGauge;

    [SerializeField]
    private UISprite driftGauge;

    [SerializeField]
    private UISprite maxSpeedGauge;

    [SerializeField]
    private UISprite stabilityGauge;

    [SerializeField]
    private UIWidget buyButton;    
    
    /// <summary>
    /// The selection starts as null and both cell lists start empty.
    /// </summary>
    private CarShopCarCell currentSelectedCell = null;
    private List<CarShopCarCell> carCellList = new List<CarShopCarCell>();
    private List<CarShopColorCell> colorCellList = new List<CarShopColorCell>();
}

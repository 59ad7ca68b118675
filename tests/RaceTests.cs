using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : Play
{
    [Fact]
    public void PlayerDrivesLaps()
    {
        gameController game = Race();
        main_car_controller car = Player(game);
        Drive(car, 1, 40);
        System.Console.Error.WriteLine("laps " + car.getCurrentLap() + " t " + Time.time + " node " + car.getNode() + " " + car.transform.position);
        Assert.Equal(1, car.getCurrentLap());
    }
}

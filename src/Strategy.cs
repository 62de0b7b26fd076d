/*
 * Holds ball choices and shoot choices, each with a total weight passed in by the caller. The
 * constructor stores the list references as given and does not check that the totals match the
 * lists.
 */
using System.Collections.Generic;

public class Strategy
{
    public List<DataGameStrategy.BallStrategy> balls;
    public int totalBallWeight;
    public List<DataGameStrategy.ShootStrategy> shoots;
    public int totalShootWeight;

    public Strategy(List<DataGameStrategy.BallStrategy> balls, int totalBallWeight, List<DataGameStrategy.ShootStrategy> shoots, int totalShootWeight)
    {
        this.balls = balls;
        this.totalBallWeight = totalBallWeight;
        this.shoots = shoots;
        this.totalShootWeight = totalShootWeight;
    }
}

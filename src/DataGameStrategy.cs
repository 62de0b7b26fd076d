/*
 * Holds weighted ball-count and shoot options plus a delay value, read from online parameters, and
 * shifts them as the score rises. ResetAllData clears state, reads parameters through AdSdk, falls
 * back to a built-in string when either option list comes out empty, and runs one adjustment pass.
 * GetStrategyByScore then adjusts again each time the score has grown by mStep since the last
 * adjustment. It hands the lists and their weight totals to a new Strategy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolviVex;

public class DataGameStrategy : Singleton<DataGameStrategy>
{
    /// <summary>
    /// One ball-count option: weight moves by increament on each adjustment, clamped to
    /// minWeight..maxWeight. After sorting, relativeWeight holds the running sum of weights up to
    /// and including this entry.
    /// </summary>
    public class BallStrategy
    {
        public int ballNum;
        public int weight;
        public int maxWeight;
        public int minWeight;
        public int increament;
        public int relativeWeight;


    }

    /// <summary>
    /// One angle option with velocity bounds. weight stays fixed and relativeWeight is its running
    /// sum as in BallStrategy, while centerWeight moves by centerWeightInceament each adjustment
    /// and never drops below minCenterWeight.
    /// </summary>
    public class ShootStrategy
    {
        public float angle;
        public int weight;
        public float minVel;
        public float minCenterVel;
        public float maxCenterVel;
        public float maxVel;
        public int centerWeight;
        public int minCenterWeight;
        public int centerWeightInceament;

        public int relativeWeight;

    }

    /// <summary>
    /// Set once the lists are filled, so InitFromUmeng does nothing until ResetAllData clears it.
    /// </summary>
    private bool inited = false;
    /// <summary>
    /// Score at which the last adjustment happened; the next one waits until the score is at least
    /// mStep higher.
    /// </summary>
    private int mScore = 0;

    private int mTotalBallWeight;
    private int mTotalShootWeight;
    private int mStep = 0;
    /// <summary>
    /// Stepped by incDelay on each adjustment and clamped from below at minDelay.
    /// </summary>
    public float delay = 0;
    private float minDelay = 0;
    private float incDelay = 0f;


    public List<BallStrategy> ballStrategy = new List<BallStrategy>();
    public List<ShootStrategy> shootStrategy = new List<ShootStrategy>();

    /// <summary>
    /// Clears everything, reloads config, then runs one adjustment pass, so starting weights
    /// already include one increment: default ball 1 starts at 65-5=60.
    /// </summary>
    public void ResetAllData()
    {
        inited = false;
        ballStrategy.Clear();
        shootStrategy.Clear();

        mScore = 0;
        mStep = 0;
        mTotalBallWeight = 0;
        mTotalShootWeight = 0;
        delay = 0;
        minDelay = 0;
        incDelay = 0;

        InitFromUmeng();
        AdjustBallStrategy();
        AdjustShootStrategy();
    }

    public void InitFromUmeng()
    {
        if(inited)
        {
            return;
        }

        // Expected keys are score_step as an integer and shoot_delay as start/min/increment; a
        // shoot_delay without exactly three parts is ignored.
        string delayStr = AdSdk.Instance.GetOnlineParam("game_start_opts");
        List<KeyValuePair<string, string>> paramConfig = Utils.ParseUmengParam(delayStr);
        foreach (var config in paramConfig)
        {
            if(config.Key == "score_step")
            {
                mStep = int.Parse(config.Value);
            }
            else if(config.Key == "shoot_delay")
            {
                string[] delayConfig = config.Value.Split('/');
                if (delayConfig.Length == 3)
                {
                    delay = float.Parse(delayConfig[0]);
                    minDelay = float.Parse(delayConfig[1]);
                    incDelay = float.Parse(delayConfig[2]);
                }
            }
        }

        // A zero delay means nothing usable was read, so defaults apply: 1.5, falling by 0.1 per
        // adjustment to a floor of 0.5.
        if(delay == 0)
        {
            delay = 1.5f;
            minDelay = 0.5f;
            incDelay = -0.1f;
        }

        if(mStep == 0)
        {
            mStep = 10;
        }


        string paramStr = AdSdk.Instance.GetOnlineParam("game_ball_opts");
        paramConfig = Utils.ParseUmengParam(paramStr);
        foreach (var config in paramConfig)
        {
            if(config.Key== "ball")
            {
                ParseBallParams(config.Value);
            }
            else if(config.Key == "shoot")
            {
                ParseShootParams(config.Value);
            }
        }

        // If either list is still empty the built-in string is parsed; neither list is cleared
        // first, so its entries are appended to any already read.
        if(ballStrategy.Count ==0 || shootStrategy.Count ==0)
        {
            inited = InitFromDefault();
        }
        else
        {
            inited = true;
        }
    }

    private bool InitFromDefault()
    {
        string paramStr = "ball=1/65/20/65/-5,2/10/10/20/5,3/10/10/20/5,4/5/5/20/5,5/10/10/20/5;"
                + "shoot=30/40/1.5/2.3/3.6/4.1/90/30/-5,45/50/1.7/2.5/3.8/4.3/90/30/-5,60/10/1.9/3.0/4.5/5.1/90/30/-5";

        List<KeyValuePair<string, string>> paramConfig = Utils.ParseUmengParam(paramStr);
        foreach (var config in paramConfig)
        {
            if (config.Key == "ball")
            {
                ParseBallParams(config.Value);
            }
            else if (config.Key == "shoot")
            {
                ParseShootParams(config.Value);
            }
        }

        return ballStrategy.Count > 0 && shootStrategy.Count > 0;
    }

    private void AdjustStrategy(int score)
    {
        // Only a gain of at least mStep triggers. mScore takes the actual score, so with step 10,
        // adjustments at 10 and then 23 put the next one at 33 or above.
        if(score - mScore >= mStep)
        {
            mScore = score;
            delay = delay + incDelay;
            // The clamp is only a lower bound; a positive incDelay raises delay without limit.
            if (delay < minDelay)
                delay = minDelay;
            AdjustBallStrategy();
            AdjustShootStrategy();
        }
    }

    private void AdjustBallStrategy()
    {
        mTotalBallWeight = 0;
        for (int i = 0; i < ballStrategy.Count; i++)
        {
            // Max is applied before min, so min wins if min is greater than max.
            int w = ballStrategy[i].weight + ballStrategy[i].increament;
            if (w > ballStrategy[i].maxWeight)
                w = ballStrategy[i].maxWeight;
            if (w < ballStrategy[i].minWeight)
                w = ballStrategy[i].minWeight;
            ballStrategy[i].weight = w;
            mTotalBallWeight += w;
        }

        // Sorting ascending and then summing gives cumulative bounds. After reset the default
        // weights 60,15,15,10,15 sort to 10,15,15,15,60, and relativeWeight becomes
        // 10,25,40,55,115, matching mTotalBallWeight of 115.
        ballStrategy.Sort((BallStrategy x, BallStrategy y) => { return x.weight.CompareTo(y.weight); });
        int totalWeight = 0;
        for(int i=0;i<ballStrategy.Count;i++)
        {
            ballStrategy[i].relativeWeight = totalWeight + ballStrategy[i].weight;
            totalWeight += ballStrategy[i].weight;
            Debug.Log("AdjustBallStrategy ball num: "
                + ballStrategy[i].ballNum
                + ", weight: "
                + ballStrategy[i].weight
                 + ", relay weight: "
                + ballStrategy[i].relativeWeight);
        }

    }

    private void AdjustShootStrategy()
    {
        mTotalShootWeight = 0;
        // Shoot weights never change here, only their order and running sums: defaults 40,50,10
        // become 10,40,50, with relativeWeight 10,50,100 and a total of 100.
        shootStrategy.Sort((ShootStrategy x, ShootStrategy y) => { return x.weight - y.weight; });
        for (int i = 0; i < shootStrategy.Count; i++)
        {
            shootStrategy[i].relativeWeight = mTotalShootWeight + shootStrategy[i].weight;
            mTotalShootWeight += shootStrategy[i].weight;

            // Moves on every pass, including the one in ResetAllData; defaults go from 90 to 85 at
            // reset and reach the floor of 30 after eleven more adjustments.
            shootStrategy[i].centerWeight += shootStrategy[i].centerWeightInceament;
            if (shootStrategy[i].centerWeight < shootStrategy[i].minCenterWeight)
                shootStrategy[i].centerWeight = shootStrategy[i].minCenterWeight;
        }
    }



    private void ParseBallParams(string confStr)
    {
        string[] ballsParams = confStr.Split(',');
        foreach (string ballParam in ballsParams)
        {
            string[] ballConfig = ballParam.Split('/');
            // Fields are ballNum/weight/minWeight/maxWeight/increament, e.g. 1/65/20/65/-5.
            // Entries without exactly five parts are skipped, and a non-numeric part makes
            // int.Parse throw.
            if (ballConfig.Length == 5)
            {
                BallStrategy ball = new BallStrategy();
                ball.ballNum = int.Parse(ballConfig[0]);
                ball.weight = int.Parse(ballConfig[1]);
                ball.minWeight = int.Parse(ballConfig[2]);
                ball.maxWeight = int.Parse(ballConfig[3]);
                ball.increament = int.Parse(ballConfig[4]);
                ballStrategy.Add(ball);
            }
        }
    }

    private void ParseShootParams(string confStr)
    {
        string[] shootConfigParam = confStr.Split(',');
        foreach (string shootP in shootConfigParam)
        {
            string[] shootConfig = shootP.Split('/');
            // Nine fields in the order assigned below; the angle goes through int.Parse even
            // though it is stored as a float.
            if (shootConfig.Length == 9)
            {
                ShootStrategy shoot = new ShootStrategy();
                shoot.angle = int.Parse(shootConfig[0]);
                shoot.weight = int.Parse(shootConfig[1]);
                shoot.minVel = float.Parse(shootConfig[2]);
                shoot.minCenterVel = float.Parse(shootConfig[3]);
                shoot.maxCenterVel = float.Parse(shootConfig[4]);
                shoot.maxVel = float.Parse(shootConfig[5]);
                shoot.centerWeight = int.Parse(shootConfig[6]);
                shoot.minCenterWeight = int.Parse(shootConfig[7]);
                shoot.centerWeightInceament = int.Parse(shootConfig[8]);
                shootStrategy.Add(shoot);
            }
        }
    }

    /// <summary>
    /// Runs a possible adjustment for this score before packaging the current lists and totals, so
    /// each call should pass the latest score.
    /// </summary>
    public Strategy GetStrategyByScore(int score)
    {
        AdjustStrategy(score);
        Strategy strategy = new Strategy(ballStrategy, mTotalBallWeight, shootStrategy, mTotalShootWeight);
        return strategy;
    }
}

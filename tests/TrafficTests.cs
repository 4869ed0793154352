/*
 * Runs play-mode scene tests of enemy traffic on top of the SceneTest base. Each fact starts a
 * run, places or finds cars through the Spawn and DefaultScene helpers, and advances simulated
 * time with Host.Frame, Frames or Seconds before asserting on positions, lanes, speeds and flags.
 * Extra scene objects are created inside Host.Build callbacks. The static helpers Crossroad and
 * CrossCar build a crossroad block and single cars on it for the crossroad facts. Checks that
 * could spin forever run Host.Frame in a task with a ten-second timeout, so a stuck spawner fails
 * instead of hanging.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 7: traffic on lanes, detectors, lane changes, crossroads, opposing cars, clean-up, slowing down.</summary>
public class TrafficTests : SceneTest
{
    [Fact]
    public void RoadSpawnersPutCarsOnLanesOfTheirBlockOnceTheCarNears()
    {
        DriveScript car = StartRun();
        // Sorted names of each enemy's parent road, so the comparison ignores find order; a road
        // holding two cars would appear twice and break the expected list.
        string[] Roads() => Object.FindObjectsOfType<EnemyCarScript>().Select(e => e.myParentRoad.name).OrderBy(n => n).ToArray();
        Assert.Equal(new[] { "Road1", "Road2", "Road3" }, Roads());
        // Cars travel toward negative x, so waiting until the player reaches x -45 gives the
        // fourth block time to spawn its car.
        Until(() => car.transform.position.x <= -45);
        Assert.Equal(new[] { "Road1", "Road2", "Road3", "Road4" }, Roads());
        EnemyCarScript enemy = Object.FindObjectsOfType<EnemyCarScript>().Single(e => e.myParentRoad.name == "Road4");
        Assert.InRange(enemy.transform.position.x, -300f, -240f);
        Assert.Equal(GameManagerScript.instance.GetLineZ(enemy.line), enemy.transform.position.z, 2);
        Assert.InRange(enemy.mySpeed, enemy.minSpeed, enemy.maxSpeed);
        // 0.7 × 60 km/h ÷ 3.6 ≈ 11.67 m/s, so the road's top speed is expected as 70% of 60 km/h,
        // converted to metres per second.
        Assert.Equal(0.7f * 60 / 3.6f, enemy.maxSpeed, 2);
        float x = enemy.transform.position.x;
        Host.Seconds(1);
        // At a constant speed the car should cover mySpeed metres toward negative x in one second;
        // the half-metre tolerance absorbs frame timing.
        Assert.Equal(x - enemy.mySpeed, enemy.transform.position.x, 0.5f);

        SpawnEnemiesOnRoadScript near = Object.FindObjectsOfType<SpawnEnemiesOnRoadScript>().Single(s => s.name == "Road11");
        near.myEnemiesCount = 20;
        // Moving the spawner under the player with 20 cars requested forces placement around the
        // car. The timeout catches a placement loop that never ends.
        near.transform.position = new Vector3(car.transform.position.x, 0, 0);
        Assert.True(System.Threading.Tasks.Task.Run(Host.Frame).Wait(10000), "the block under the car was never filled");
        EnemyCarScript[] placed = Object.FindObjectsOfType<EnemyCarScript>().Where(e => e.myParentRoad == near.gameObject).ToArray();
        // Nineteen of the twenty requested cars are expected, and every one at least 6 metres from
        // the player car.
        Assert.Equal(19, placed.Length);
        Assert.All(placed, e => Assert.True(Vector3.Distance(e.transform.position, car.transform.position) >= 6));
    }

    [Fact]
    public void ACarBlockedAheadChangesLane()
    {
        StartRun();
        Spawn.ClearTraffic();
        EnemyCarScript enemy = Spawn.Enemy(-100, 1);
        Host.Frames(5);
        Assert.True(enemy.mySpeed > 0);
        // A second car 7 metres ahead on the same lane, at the same speed, blocks the first. That
        // car should then leave lane 1 and settle on its new lane's z, to one decimal place.
        Spawn.Enemy(-107, 1).mySpeed = enemy.mySpeed;
        Host.Seconds(1.5f);
        Assert.NotEqual(1, enemy.line);
        Assert.Equal(GameManagerScript.instance.GetLineZ(enemy.line), enemy.transform.position.z, 1);
    }

    [Fact]
    public void ABumpedCarDrivesOnAndAPooledWreckComesBackWhole()
    {
        StartRun();
        Spawn.ClearTraffic();
        // The cars start 3.5 metres apart on lane 2, close enough to touch within three seconds.
        // Both must stay alive and not begin destruction after the bump.
        EnemyCarScript back = Spawn.Enemy(-250, 2), front = Spawn.Enemy(-253.5f, 2);
        Host.Seconds(3);
        Assert.True(back.collided && front.collided);
        Assert.True(back && front);
        Assert.False(back.beingDestroyed || front.beingDestroyed);

        // With a PooledObject attached, destroying the car is expected to deactivate it.
        // Re-enabling it must then clear beingDestroyed and collided so it drives again.
        Host.Build(() => front.gameObject.AddComponent<EZObjectPools.PooledObject>());
        front.StartDestroyingCar();
        Host.Seconds(2.5f);
        Assert.False(front.gameObject.activeSelf);
        front.gameObject.SetActive(true);
        Host.Seconds(1);
        Assert.True(front.gameObject.activeSelf);
        Assert.False(front.beingDestroyed || front.collided);
    }

    [Fact]
    public void ADetectorCountsTheCarsAndObstaclesInside()
    {
        StartRun();
        EnemyCarScript enemy = Spawn.Enemy(-100, 1);
        CarDetectorScript detector = null;
        GameObject obstacle = null;
        Host.Build(() =>
        {
            // A side detector parented to the enemy should report both the second car half a metre
            // away and an obstacle on layer 12 at its own position, and stop reporting both once
            // they are moved away.
            detector = DefaultScene.Make<CarDetectorScript>("SideDetector", enemy.transform);
            detector.sideDetector = true;
            detector.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            obstacle = DefaultScene.Make<BoxCollider>("Cone").gameObject;
            obstacle.layer = 12;
        });
        obstacle.transform.position = detector.transform.position;
        EnemyCarScript other = Spawn.Enemy(-100.5f, 1);
        Host.Frames(2);
        Assert.True(detector.hasCarInFront);
        Assert.True(detector.hasObstacleInFront);
        Assert.Equal("CarDetector", detector.tag);
        other.transform.position = new Vector3(-200, 0.5f, 0);
        obstacle.transform.position = new Vector3(-300, 0, 0);
        Host.Frames(2);
        Assert.False(detector.hasCarInFront);
        Assert.False(detector.hasObstacleInFront);
        EnemyCarScript car = Spawn.Enemy(-150, 3);
        Host.Frame();
        CarDetectorScript front = null;
        Host.Build(() => front = DefaultScene.Make<CarDetectorScript>("Detector", car.transform));
        Host.Frame();
        // A front detector is expected centred half of avoidCarsDistance ahead of the car and one
        // metre up, with its z scale equal to the full distance.
        Vector3 ahead = car.transform.position + car.transform.forward * (car.avoidCarsDistance / 2) + Vector3.up;
        Assert.True(Vector3.Distance(ahead, front.transform.position) < 0.01f);
        Assert.Equal(car.avoidCarsDistance, front.transform.localScale.z);
    }

    /// <summary>
    /// Builds a crossroad block at x -1000 with a 20 × 200 ground box shifted 10 metres toward
    /// negative x, a car prefab to place between z -60 and 60, and a 20 × 4 × 12 safe-zone trigger.
    /// Passing zero cars turns spawning off, so tests can place cars by hand with CrossCar.
    /// </summary>
    static CrossroadScript Crossroad(int cars)
    {
        // Kinematic prefab whose collider sits on layer 9 and is tagged as a crossroad car.
        var car = Host.Prefab("CrossCar", typeof(Rigidbody), typeof(Animator), typeof(BoxCollider));
        car.tag = "CrossroadCar"; car.layer = 9;
        car.GetComponent<Rigidbody>().isKinematic = true;
        car.GetComponent<BoxCollider>().size = new Vector3(1.2f, 1.4f, 3.8f);
        car.GetComponent<BoxCollider>().center = new Vector3(0, 0.6f, 0);
        var c = car.AddComponent<CrossroadCarScript>();
        c.minSpeed = 5; c.maxSpeed = 8; c.changeLineSpeed = 5; c.avoidCarsDistance = 6; c.lineSize = 3; c.lineCount = 4; c.carDetectionLength = 3; c.offsetY = 0.5f;
        CrossroadScript cross = null;
        Host.Build(() =>
        {
            var road = DefaultScene.Make("Crossroad");
            road.tag = "Road"; road.layer = 11;
            road.transform.position = new Vector3(-1000, 0, 0);
            var box = road.AddComponent<BoxCollider>();
            box.size = new Vector3(20, 1, 200); box.center = new Vector3(-10, -0.5f, 0);
            road.AddComponent<BlokInfoScript>().length = 20;
            cross = road.AddComponent<CrossroadScript>();
            cross.spawnCars = cars > 0; cross.minCarsCount = cross.maxCarsCount = cars;
            cross.enemies = new[] { car }; cross.minZ = -60; cross.maxZ = 60; cross.carsDistance = 5;
            cross.lineCount = 4; cross.lineSize = 3; cross.offsetY = 0.5f;
            cross.mySafeZone = DefaultScene.Make<CrossroadSafePassZoneScript>("SafeZone", road.transform);
            var zone = cross.mySafeZone.gameObject.AddComponent<BoxCollider>();
            zone.isTrigger = true; zone.size = new Vector3(20, 4, 12);
        });
        return cross;
    }

    static CrossroadCarScript CrossCar(CrossroadScript cross, int line, float z)
    {
        // Lane centre on x: lanes are 3 metres wide, centred on 1.5, then shifted by the block's
        // -10 offset. For example, lane 2 gives -1000 + 0.5 × 3 - 10 = -1008.5.
        var c = Object.Instantiate(cross.enemies[0], new Vector3(-1000 + (line - 1.5f) * 3 - 10, 0.5f, z), Quaternion.identity).GetComponent<CrossroadCarScript>();
        c.line = line; c.minZ = cross.minZ; c.maxZ = cross.maxZ;
        // MyStart runs only after the lane and the z limits are assigned.
        c.MyStart();
        return c;
    }

    [Fact]
    public void CrossroadCarsDriveAcrossAndWaitWhileTheSafeZoneHoldsACar()
    {
        StartRun();
        CrossroadScript cross = Crossroad(2);
        Host.Frame();
        CrossroadCarScript[] cars = Object.FindObjectsOfType<CrossroadCarScript>();
        Assert.Equal(2, cars.Length);
        float[] z = cars.Select(c => c.transform.position.z).ToArray();
        Host.Seconds(1);
        // Each spawned car must have moved more than 2 metres along z in one second.
        Assert.All(cars.Select((c, i) => System.Math.Abs(c.transform.position.z - z[i])), d => Assert.True(d > 2));

        GameObject trigger = null, blocker = null;
        Host.Build(() =>
        {
            trigger = DefaultScene.Make("Stop", cross.transform);
            trigger.tag = "CrossroadTrigger"; trigger.layer = 13;
            trigger.AddComponent<BoxCollider>().isTrigger = true;
            trigger.GetComponent<BoxCollider>().size = new Vector3(20, 4, 1);
            blocker = DefaultScene.Make("Blocker");
            blocker.tag = "EnemyCar";
            blocker.AddComponent<Rigidbody>().isKinematic = true;
            DefaultScene.Make<BoxCollider>("Body", blocker.transform).gameObject.layer = 9;
        });
        // The stop trigger lies across z -20 and the blocker sits in the safe zone at the
        // crossroad's centre. A lane-2 car starting at z -23 should reach the trigger and halt
        // while the zone counts one car.
        trigger.transform.position = new Vector3(-1000, 0.5f, -20);
        blocker.transform.position = new Vector3(-1000, 0.5f, 0);
        CrossroadCarScript waiting = CrossCar(cross, 2, -23);
        Host.Seconds(1);
        Assert.Equal(1, cross.mySafeZone.nOfCars);
        Assert.Equal(0f, waiting.mySpeed);
        // Dropping the blocker 50 metres below empties the zone, so the waiting car should move
        // again within half a second.
        blocker.transform.position = new Vector3(0, -50, 0);
        Host.Seconds(0.5f);
        Assert.Equal(0, cross.mySafeZone.nOfCars);
        Assert.True(waiting.mySpeed > 0);

        // A hundred cars exceed the slots available: 120 metres ÷ 5 metres gives 24 per lane, or
        // 96 over four lanes. The test expects 10 to 60 cars placed, every pair more than 4.5
        // metres apart, with the timeout catching an endless placement loop.
        Crossroad(100);
        Assert.True(System.Threading.Tasks.Task.Run(Host.Frame).Wait(10000), "the crossroad's cars were never placed");
        Vector3[] placed = Object.FindObjectsOfType<CrossroadCarScript>().Select(c => c.transform.position).ToArray();
        Assert.InRange(placed.Length, 10, 60);
        Assert.All(placed.SelectMany((a, i) => placed.Skip(i + 1).Select(b => Vector3.Distance(a, b))), d => Assert.True(d > 4.5f));
    }

    [Fact]
    public void ABlockedCrossroadCarMovesToTheNextLane()
    {
        StartRun();
        CrossroadScript cross = Crossroad(0);
        CrossroadCarScript blocked = CrossCar(cross, 2, -40);
        CrossroadCarScript ahead = CrossCar(cross, 2, -35);
        // The car 5 metres ahead crawls at 0.5 m/s. The blocked car should therefore move to lane
        // 3, one lane width (3 metres) further along x.
        ahead.maxSpeed = ahead.minSpeed = 0.5f;
        Host.Seconds(1);
        Assert.Equal(3, blocked.line);
        Assert.Equal(ahead.transform.position.x + 3, blocked.transform.position.x, 1);
    }

    [Fact]
    public void CarsOfATwoSidedRoadsOpposingLanesFaceThePlayer()
    {
        DriveScript car = StartRun();
        var spawner = Object.FindObjectsOfType<SpawnEnemiesOnRoadScript>().Last();
        var opposing = DefaultScene.EnemyPrefab("Opposing", false);
        opposing.AddComponent<CrossroadCarScript>();
        opposing.AddComponent<OpposingCarScript>();
        // Turns the last spawner into a two-sided block with two lanes and one opposing prefab.
        // Both spawned opposing cars are expected on lane 3, flagged opposing and enabled.
        spawner.opposingEnemies = new[] { opposing };
        spawner.GetComponent<BlokInfoScript>().twoSidedRoad = true;
        spawner.linesCount = 2;
        spawner.myEnemiesCount = 2;
        spawner.transform.position = new Vector3(-150, 0, 0);
        Host.Frame();
        EnemyCarScript[] cars = Object.FindObjectsOfType<EnemyCarScript>().Where(e => e.GetComponent<OpposingCarScript>()).ToArray();
        Assert.Equal(2, cars.Length);
        Assert.All(cars, e => Assert.True(e.opposing && e.enabled && e.line == 3));
    }

    [Fact]
    public void CarsFarBehindThePlayerAreCleanedUp()
    {
        DriveScript car = StartRun();
        EnemyCarScript enemy = Spawn.Enemy(-15, 3);
        // Waits until the player is 45 metres past the enemy, then gives clean-up 100 frames.
        // Unity's bool operator on objects lets Assert.False pass once the car is destroyed.
        Until(() => car.transform.position.x <= enemy.transform.position.x - 45);
        Host.Frames(100);
        Assert.False(enemy);
    }

    [Fact]
    public void TheCarSlowsDownBehindACarAndShowsTheSwipeHint()
    {
        DriveScript car = StartRun();
        SlowDownBehindCarScript slow = null;
        Host.Build(() =>
        {
            slow = car.gameObject.AddComponent<SlowDownBehindCarScript>();
            slow.slowDownDistance = 15;
            slow.tutPanelAnim = car.tutorialPanelObject.GetComponent<Animator>();
        });
        // An enemy 10 metres ahead is inside the 15-metre slowDownDistance. The speed multiplier
        // should drop into 0.4–0.55 with the swipe hint shown, and return to 1 with the hint
        // hidden once the enemy is moved away.
        EnemyCarScript enemy = Spawn.Enemy(car.transform.position.x - 10, 1);
        Host.Frame();
        Assert.InRange(car.outsideSpeedMultiplier, 0.4f, 0.55f);
        Assert.True(slow.tutPanelAnim.GetBool("swipeSides"));
        enemy.transform.position = new Vector3(-500, 0.5f, 0);
        Host.Frame();
        Assert.Equal(1f, car.outsideSpeedMultiplier);
        Assert.False(slow.tutPanelAnim.GetBool("swipeSides"));
        // After the script has run, slowDownDistance is expected to read 7 rather than the 15
        // assigned above.
        Assert.Equal(7f, slow.slowDownDistance);
    }
}

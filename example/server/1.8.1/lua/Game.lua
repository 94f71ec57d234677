-- Game logic, new in resources 1.8.1.
Game = {}

function Game.Start()
    print("Game.Start(): the game is up")
end

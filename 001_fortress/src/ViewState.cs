/// <summary>
/// Which part of the player's domain the camera shows. The city scene has two views, the city
/// itself and the fields around it; World is the world map. The upper-case names are the same
/// states under the names other callers use.
/// </summary>
public enum ViewState {
    City,
    Field,
    World,
    CITY = City,
    FIELD = Field,
    CITY_STATE = City,
    FIELD_STATE = Field
}

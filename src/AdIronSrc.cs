/*
 * Gives the provider key prefix "ironsrc"; every ad method keeps the empty AdBase behaviour.
 */
using UnityEngine;

public class AdIronSrc : AdBase {

    public override string ToString()
    {
        return "ironsrc";
    }
}

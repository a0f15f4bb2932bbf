/*
 * Bit flags with one bit per backdrop, so several backdrops combine with OR.
 */
using Microsoft.AspNetCore.Components;

namespace Tachyon.Client.Services;

public enum Backdrops
{
    None = 0,
    GrindstoneLogo = 1,
    ParallaxStars = 1 << 1,
    GrindstoneSparking = 1 << 2
}

/*
 * Groups the loader control with account, server region and server proxy references.
 */
using mygui2;
using resource;
using loading;
using UnityEngine;


public class BaseLoaderModel : Model
{
	public BaseLoaderControl control;
	public AccountInfoRegion account_region;
	public ServerInfoRegion server_region;
	public ServerInfoProxy server_proxy;
}
